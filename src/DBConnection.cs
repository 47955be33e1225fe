/*
 * Sends insert, update, delete, select and clear requests for one table to server scripts over
 * HTTP, and also uploads files and images, posts mail requests and downloads images. The
 * constructor builds every endpoint from the host name once; SetParameters and SetTable then
 * supply the connection values, table name and column list that the query methods read. Each
 * request is a coroutine, and it must be yielded to completion before a caller reads
 * errorDeConexion, queryResult or imagen. These are instance fields, so each call overwrites the
 * result of the one before it.
 */
using System.Collections;
using UnityEngine;

public class DBConnection
{
    public string hostname = string.Empty;

    /// <summary>
    /// Each request method sets this to false when it starts (enviarCorreo sets it straight from
    /// the outcome) and sets it to true when the request fails, so it only describes the most
    /// recent call.
    /// </summary>
    public bool errorDeConexion = false;

    private string insertURL;
    private string updateURL;
    private string deleteURL;
    private string clearURL;
    private string selectURL;
    private string uploadURL;
    private string sendEmailURL;

    private string host;
    private string database;
    private string user = "NULL";
    private string password = "NULL";

    private string table;

    /// <summary>
    /// Sent as the hash parameter with every table request.
    /// </summary>
    private string hash = "hashcode";

    /// <summary>
    /// Holds the raw response text of the last successful select. It is emptied when a select
    /// starts, so it stays empty when that request fails.
    /// </summary>
    public string queryResult = string.Empty;

    /// <summary>
    /// Column names set by SetTable. Insert and update send them as field1..fieldN, and the selects
    /// send them as val1..valN. They must be set before any of those calls, because the loops read
    /// this array directly.
    /// </summary>
    public string[] fields;

    public Texture2D imagen;

    public DBConnection(string hostname)
    {
        this.hostname = hostname;
        // The endpoints are only built here, so assigning hostname after construction leaves every
        // request going to the old host.
        SetURLs();
    }


    /// <summary>
    /// The query endpoints end in "?" so that the parameter string can be appended directly. The
    /// upload and mail endpoints take form posts instead.
    /// </summary>
    private void SetURLs()
    {
        insertURL = hostname + "/insert.php?";
        updateURL = hostname + "/update.php?";
        deleteURL = hostname + "/delete.php?";
        clearURL = hostname + "/clear.php?";
        selectURL = hostname + "/select.php?";
        uploadURL = hostname + "/upload.php";
        sendEmailURL = hostname + "/enviarCorreo.php";

    }

    /// <summary>
    /// Masks the escaped password in a URL before it is logged. It matches the exact
    /// "&amp;password=" segment, so it works on any URL built by the methods below.
    /// </summary>
    private string RedactURL(string url)
    {
        return url.Replace("&password=" + WWW.EscapeURL(password), "&password=***");
    }

    /// <summary>
    /// Without credentials, user and password are reset to the literal text "NULL", which is what
    /// the server receives.
    /// </summary>
    public void SetParameters(string host, string database)
    {
        this.host = host;
        this.database = database;
        user = "NULL";
        password = "NULL";
    }

    public void SetParameters(string host, string database, string user, string password)
    {
        this.host = host;
        this.database = database;
        this.user = user;
        this.password = password;
    }

    public void SetTable(string nombre, string[] fields)
    {
        this.table = nombre;
        this.fields = fields;
    }

    /// <summary>
    /// Values are numbered val1, val2 and so on in argument order, and null becomes the text
    /// "NULL". For example, InsertQuery(5, null) with fields {"a","b"} appends
    /// &amp;val1=5&amp;val2=NULL&amp;field1=a&amp;field2=b.
    /// </summary>
    public IEnumerator InsertQuery(params object[] list)
    {

        errorDeConexion = false;

        string post_url = insertURL + "host=" + WWW.EscapeURL(host) + "&database=" + WWW.EscapeURL(database) + "&user=" + WWW.EscapeURL(user) + "&password=" + WWW.EscapeURL(password) + "&table=" + WWW.EscapeURL(table) + "&hash=" + WWW.EscapeURL(hash);

        // Numbering starts at 1 and is restarted before the field loop, so valK and fieldK share
        // position K.
        int i = 1;
        foreach (object o in list)
        {
            if (o == null)
            {
                post_url += "&val" + i + "=" + WWW.EscapeURL("NULL");

            }
            else
            {
                post_url += "&val" + i + "=" + WWW.EscapeURL(o.ToString());
            }
            i++;
        }

        i = 1;
        foreach (string o in fields)
        {
            if (o == null)
            {
                post_url += "&field" + i + "=" + WWW.EscapeURL("NULL");

            }
            else
            {
                post_url += "&field" + i + "=" + WWW.EscapeURL(o);
            }
            i++;
        }

        Debug.Log(RedactURL(post_url));

        // A GET request is built from the query string alone. The yield suspends the coroutine
        // until the response arrives.
        WWW hs_get = new WWW(post_url);
        yield return hs_get;

        // Only a transport or HTTP error is detected here. The response text is not read, so a
        // failure that the server reports in its body still counts as success.
        if (hs_get.error != null)
        {
            Debug.Log("No se pudo descargar la trivia: " + RedactURL(post_url));
            Debug.Log("Error" + hs_get.error);
            errorDeConexion = true;
        }
        else
        {
            Debug.Log("exito " + RedactURL(post_url));
        }

    }

    /// <summary>
    /// Updates the rows where col equals colVal. The second condition pair is sent as the text
    /// "NULL" so that the server receives the same parameter set as in the two-column form. colVal
    /// must not be null, because ToString is called on it.
    /// </summary>
    public IEnumerator UpdateQuery(object[] list, string col, object colVal)
    {

        errorDeConexion = false;

        Debug.Log("Database with users");
        string post_url = updateURL + "host=" + WWW.EscapeURL(host) + "&database=" + WWW.EscapeURL(database) + "&user=" + WWW.EscapeURL(user) + "&password=" + WWW.EscapeURL(password) + "&table=" + WWW.EscapeURL(table) + "&col=" + WWW.EscapeURL(col) + "&colVal=" + WWW.EscapeURL(colVal.ToString()) + "&col2=" + WWW.EscapeURL("NULL") + "&colVal2=" + WWW.EscapeURL("NULL") + "&hash=" + WWW.EscapeURL(hash);

        int i = 1;
        foreach (object o in list)
        {
            if (o == null)
            {
                post_url += "&val" + i + "=" + WWW.EscapeURL("NULL");

            }
            else
            {
                post_url += "&val" + i + "=" + WWW.EscapeURL(o.ToString());
            }
            i++;
        }


        i = 1;
        foreach (string o in fields)
        {
            if (o == null)
            {
                post_url += "&field" + i + "=" + WWW.EscapeURL("NULL");
            }
            else
            {
                post_url += "&field" + i + "=" + WWW.EscapeURL(o);
            }
            i++;
        }

        Debug.Log(RedactURL(post_url));

        WWW hs_get = new WWW(post_url);
        yield return hs_get;

        if (hs_get.error != null)
        {
            Debug.Log("No se pudo actualizar la fila: " + RedactURL(post_url));
            Debug.Log("Error" + hs_get.error);
            errorDeConexion = true;
        }
        else
        {
            Debug.Log("exito");
        }

    }

    /// <summary>
    /// Same as the one-column update, but with a second condition col2 = colVal2. Both values must
    /// be non-null because of ToString.
    /// </summary>
    public IEnumerator UpdateQuery(object[] list, string col, object colVal, string col2, object colVal2)
    {

        errorDeConexion = false;

        Debug.Log("Database with users");
        string post_url = updateURL + "host=" + WWW.EscapeURL(host) + "&database=" + WWW.EscapeURL(database) + "&user=" + WWW.EscapeURL(user) + "&password=" + WWW.EscapeURL(password) + "&table=" + WWW.EscapeURL(table) + "&col=" + WWW.EscapeURL(col) + "&colVal=" + WWW.EscapeURL(colVal.ToString()) + "&col2=" + WWW.EscapeURL(col2) + "&colVal2=" + WWW.EscapeURL(colVal2.ToString()) + "&hash=" + WWW.EscapeURL(hash);


        int i = 1;
        foreach (object o in list)
        {
            if (o == null)
            {
                post_url += "&val" + i + "=" + WWW.EscapeURL("NULL");

            }
            else
            {
                post_url += "&val" + i + "=" + WWW.EscapeURL(o.ToString());
            }
            i++;
        }

        i = 1;
        foreach (string o in fields)
        {
            if (o == null)
            {
                post_url += "&field" + i + "=" + WWW.EscapeURL("NULL");

            }
            else
            {
                post_url += "&field" + i + "=" + WWW.EscapeURL(o);
            }
            i++;
        }

        Debug.Log(RedactURL(post_url));

        WWW hs_get = new WWW(post_url);
        yield return hs_get;

        if (hs_get.error != null)
        {
            Debug.Log("No se pudo descargar la trivia: " + RedactURL(post_url));
            Debug.Log("Error" + hs_get.error);
            errorDeConexion = true;
        }
        else
        {
            Debug.Log("exito");
        }
    }

    /// <summary>
    /// Deletes by a single condition. No values or fields are sent, so SetTable's fields are not
    /// needed here, but the table name is.
    /// </summary>
    public IEnumerator DeleteRowQuery(string col, object colVal)
    {

        errorDeConexion = false;

        Debug.Log("Database with users");
        string post_url = deleteURL + "host=" + WWW.EscapeURL(host) + "&database=" + WWW.EscapeURL(database) + "&user=" + WWW.EscapeURL(user) + "&password=" + WWW.EscapeURL(password) + "&table=" + WWW.EscapeURL(table) + "&col=" + WWW.EscapeURL(col) + "&colVal=" + WWW.EscapeURL(colVal.ToString()) + "&col2=" + WWW.EscapeURL("NULL") + "&colVal2=" + WWW.EscapeURL("NULL") + "&hash=" + WWW.EscapeURL(hash);

        Debug.Log(RedactURL(post_url));

        WWW hs_get = new WWW(post_url);
        yield return hs_get;

        if (hs_get.error != null)
        {
            Debug.Log("No se pudo descargar la trivia: " + RedactURL(post_url));
            Debug.Log("Error" + hs_get.error);
            errorDeConexion = true;
        }
        else
        {
            Debug.Log("exito");
        }
    }

    /// <summary>
    /// Two-condition delete. It sends the same parameter set as the update of the same shape.
    /// </summary>
    public IEnumerator DeleteRowQuery(string col, object colVal, string col2, object colVal2)
    {

        errorDeConexion = false;

        Debug.Log("Database with users");
        string post_url = deleteURL + "host=" + WWW.EscapeURL(host) + "&database=" + WWW.EscapeURL(database) + "&user=" + WWW.EscapeURL(user) + "&password=" + WWW.EscapeURL(password) + "&table=" + WWW.EscapeURL(table) + "&col=" + WWW.EscapeURL(col) + "&colVal=" + WWW.EscapeURL(colVal.ToString()) + "&col2=" + WWW.EscapeURL(col2) + "&colVal2=" + WWW.EscapeURL(colVal2.ToString()) + "&hash=" + WWW.EscapeURL(hash);
        Debug.Log(RedactURL(post_url));

        WWW hs_get = new WWW(post_url);
        yield return hs_get;

        if (hs_get.error != null)
        {
            Debug.Log("No se pudo descargar la trivia: " + RedactURL(post_url));
            Debug.Log("Error" + hs_get.error);
            errorDeConexion = true;
        }
        else
        {
            Debug.Log("exito");
        }
    }

    /// <summary>
    /// Requests every row of the table with fun=ALL. The column names are sent as val1..valN, and
    /// the response text is left unparsed in queryResult for the caller.
    /// </summary>
    public IEnumerator SelectAll()
    {

        errorDeConexion = false;

        queryResult = string.Empty;

        string post_url = selectURL + "host=" + WWW.EscapeURL(host) + "&database=" + WWW.EscapeURL(database) + "&user=" + WWW.EscapeURL(user) + "&password=" + WWW.EscapeURL(password) + "&table=" + WWW.EscapeURL(table) + "&col=" + WWW.EscapeURL(null) + "&colVal=" + WWW.EscapeURL(null) + "&col2=" + WWW.EscapeURL(null) + "&colVal2=" + WWW.EscapeURL(null) + "&fun=" + WWW.EscapeURL("ALL") + "&hash=" + WWW.EscapeURL(hash);

        int i = 1;
        foreach (string o in fields)
        {
            if (o == null)
            {
                post_url += "&val" + i + "=" + WWW.EscapeURL("NULL");

            }
            else
            {
                post_url += "&val" + i + "=" + WWW.EscapeURL(o);
            }
            i++;
        }

        WWW hs_get = new WWW(post_url);
        yield return hs_get;

        if (hs_get.error != null)
        {
            Debug.Log("No se pudo descargar " + RedactURL(post_url));
            Debug.Log("Error" + hs_get.error);
            errorDeConexion = true;
        }
        else
        {


            Debug.Log("exito" + hs_get.text);
            queryResult = hs_get.text;
        }

    }

    /// <summary>
    /// Requests the rows matching one condition with fun=ROW. The second condition is sent as
    /// "NULL" and the columns go as val1..valN, as in SelectAll.
    /// </summary>
    public IEnumerator SelectRow(string col, object colVal)
    {

        errorDeConexion = false;

        queryResult = string.Empty;

        string post_url = selectURL + "host=" + WWW.EscapeURL(host) + "&database=" + WWW.EscapeURL(database) + "&user=" + WWW.EscapeURL(user) + "&password=" + WWW.EscapeURL(password) + "&table=" + WWW.EscapeURL(table) + "&col=" + WWW.EscapeURL(col) + "&colVal=" + WWW.EscapeURL(colVal.ToString()) + "&col2=" + WWW.EscapeURL("NULL") + "&colVal2=" + WWW.EscapeURL("NULL") + "&fun=" + WWW.EscapeURL("ROW") + "&hash=" + WWW.EscapeURL(hash);

        int i = 1;

        foreach (string o in fields)
        {
            if (o == null)
            {
                post_url += "&val" + i + "=" + WWW.EscapeURL("NULL");

            }
            else
            {
                post_url += "&val" + i + "=" + WWW.EscapeURL(o);
            }
            i++;
        }

        WWW hs_get = new WWW(post_url);
        yield return hs_get;

        if (hs_get.error != null)
        {
            Debug.Log("No se pudo descargar " + RedactURL(post_url));
            Debug.Log("Error" + hs_get.error);
            errorDeConexion = true;

        }
        else
        {
            // Set only on success, after the clear at the start, so a caller that checks
            // errorDeConexion first never sees text from an earlier select.
            queryResult = hs_get.text;
            Debug.Log("query result; " + queryResult);
        }
    }

    /// <summary>
    /// Two-condition version of SelectRow. It differs only in passing col2 and colVal2.
    /// </summary>
    public IEnumerator SelectRow(string col, object colVal, string col2, object colVal2)
    {

        errorDeConexion = false;

        queryResult = string.Empty;

        Debug.Log("Database with users");
        string post_url = selectURL + "host=" + WWW.EscapeURL(host) + "&database=" + WWW.EscapeURL(database) + "&user=" + WWW.EscapeURL(user) + "&password=" + WWW.EscapeURL(password) + "&table=" + WWW.EscapeURL(table) + "&col=" + WWW.EscapeURL(col) + "&colVal=" + WWW.EscapeURL(colVal.ToString()) + "&col2=" + WWW.EscapeURL(col2) + "&colVal2=" + WWW.EscapeURL(colVal2.ToString()) + "&fun=" + WWW.EscapeURL("ROW") + "&hash=" + WWW.EscapeURL(hash);

        int i = 1;
        foreach (string o in fields)
        {
            if (o == null)
            {
                post_url += "&val" + i + "=" + WWW.EscapeURL("NULL");

            }
            else
            {
                post_url += "&val" + i + "=" + WWW.EscapeURL(o);
            }
            i++;
        }

        Debug.Log(RedactURL(post_url));

        WWW hs_get = new WWW(post_url);
        yield return hs_get;

        if (hs_get.error != null)
        {
            Debug.Log("No se pudo descargar " + RedactURL(post_url));
            Debug.Log("Error" + hs_get.error);
            errorDeConexion = true;
        }
        else
        {
            queryResult = hs_get.text;

        }
    }

    /// <summary>
    /// Sends only the connection values and the table name, with no columns or conditions.
    /// </summary>
    public IEnumerator ClearTable()
    {

        errorDeConexion = false;

        Debug.Log("Database with users");
        string post_url = clearURL + "host=" + WWW.EscapeURL(host) + "&database=" + WWW.EscapeURL(database) + "&user=" + WWW.EscapeURL(user) + "&password=" + WWW.EscapeURL(password) + "&table=" + WWW.EscapeURL(table) + "&hash=" + WWW.EscapeURL(hash);
        Debug.Log(RedactURL(post_url));

        WWW hs_get = new WWW(post_url);
        yield return hs_get;

        if (hs_get.error != null)
        {
            Debug.Log("No se pudo descargar la trivia: " + RedactURL(post_url));
            Debug.Log("Error" + hs_get.error);
            errorDeConexion = true;
        }
        else
        {
            Debug.Log("exito");
        }
    }

    /// <summary>
    /// Two steps: first the local file is read through a file URL, then its bytes are posted as the
    /// multipart field "theFile" to the upload endpoint.
    /// </summary>
    public IEnumerator UploadFileCo(string localFileName)
    {

        errorDeConexion = false;

        WWW localFile = new WWW("file:///" + localFileName);
        yield return localFile;
        if (localFile.error == null)
        {
            Debug.Log("Loaded file successfully");
        }
        else
        {
            Debug.Log("Open file error: " + localFile.error);
            errorDeConexion = true;
            // Stops before any upload is attempted if the local read failed, with the flag already
            // set.
            yield break;
        }

        WWWForm postForm = new WWWForm();

        // The file's own path is used as the form file name, and the content type is always
        // text/plain, whatever the file holds.
        postForm.AddBinaryData("theFile", localFile.bytes, localFileName, "text/plain");

        WWW upload = new WWW(uploadURL, postForm);

        yield return upload;
        if (upload.error == null)
        {
            Debug.Log("upload done :" + upload.text);
        }
        else
        {
            Debug.Log("Error during upload: " + upload.error);
            errorDeConexion = true;
        }
    }

    /// <summary>
    /// Posts the address, subject and body as form fields. Unlike the other methods it does not
    /// clear the flag at the start; it assigns it once the response arrives.
    /// </summary>
    public IEnumerator enviarCorreo(string correo, string asunto, string mensaje)
    {
        var form = new WWWForm();
        form.AddField("correo", correo);
        form.AddField("asunto", asunto);
        form.AddField("mensaje", mensaje);

        var w = new WWW(sendEmailURL, form);

        yield return w;
        errorDeConexion = w.error != null;
    }

    /// <summary>
    /// The uploadURL parameter hides the field of the same name, so this posts to whatever address
    /// the caller passes, not to the upload endpoint. The texture is PNG-encoded and sent as
    /// "uploadFile" with ".png" added to the name.
    /// </summary>
    public IEnumerator UploadImageCo(string localFileName, Texture2D imagen, string uploadURL)
    {

        errorDeConexion = false;

        WWWForm postForm = new WWWForm();
        postForm.AddBinaryData("uploadFile", imagen.EncodeToPNG(), localFileName + ".png", "image/png");

        WWW upload = new WWW(uploadURL, postForm);
        yield return upload;
        if (upload.error == null)
        {
            Debug.Log("upload done :" + uploadURL);
        }
        else
        {
            Debug.Log("Error during upload: " + upload.error);
            errorDeConexion = true;
        }
    }

    public IEnumerator DownloadImageDontWrite(string url, bool esLocal)
    {

        errorDeConexion = false;

        // A null or empty url skips the request entirely. The flag stays false and imagen keeps
        // its previous texture.
        if ((url != string.Empty) && (url != null))
        {

            if (esLocal)
            {
                url = "file://" + url;
            }
            else
            {
                url = "http://images.example/app/img/" + url;
            }

            var hs_get = new WWW(url);
                        
            yield return hs_get;

            if (hs_get.error != null)
            {
                Debug.Log("No se pudo descargar la imagen: " + url + " Error=" + hs_get.error);
                errorDeConexion = true;
            }
            else
            {
                // Replaced only on success, so after a failure imagen still holds the last image
                // that loaded.
                imagen = hs_get.texture;
            }
        }
    }
}
