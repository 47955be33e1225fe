// Stands in for the game's scores web service (PHP scripts under /juego/*.php and the
// images under /app/img/), which is not part of the project. Everything is kept in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace ScoresServer;

public static class Program
{
    public static void Main(string[] args) => Create(args).Run();

    public static WebApplication Create(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        var app = builder.Build();

        var gate = new object();
        var tables = new Dictionary<string, List<Dictionary<string, string>>>();
        var nextId = new Dictionary<string, int>();
        var files = new Dictionary<string, (byte[] Bytes, string Type)>();
        var mails = new List<(string Correo, string Asunto, string Mensaje)>();

        List<Dictionary<string, string>> Table(string name)
        {
            if (!tables.TryGetValue(name, out var t)) tables[name] = t = new List<Dictionary<string, string>>();
            return t;
        }

        // Pairs (name, value) from nameN/valueN for N = 1, 2, ... while nameN is present.
        static List<(string Key, string Val)> Pairs(IQueryCollection q, string name, string value)
        {
            var list = new List<(string, string)>();
            for (int i = 1; q.ContainsKey(name + i); i++) list.Add((q[name + i].ToString(), q[value + i].ToString()));
            return list;
        }

        static string Get(Dictionary<string, string> row, string col) =>
            col != null && row.TryGetValue(col, out var v) ? v : "";

        static bool Matches(Dictionary<string, string> row, IQueryCollection q)
        {
            string col2 = q["col2"];
            return Get(row, q["col"]) == q["colVal"].ToString()
                && (col2 == null || col2 == "NULL" || Get(row, col2) == q["colVal2"].ToString());
        }

        static double Score(Dictionary<string, string> row) =>
            double.TryParse(Get(row, "puntuacion"), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : double.NegativeInfinity;

        // Runs a table operation under the lock; a missing table parameter is a bad request.
        IResult WithTable(HttpRequest req, Func<string, List<Dictionary<string, string>>, IResult> op)
        {
            string name = req.Query["table"];
            if (string.IsNullOrEmpty(name)) return Results.BadRequest("missing table");
            lock (gate) return op(name, Table(name));
        }

        app.Map("/juego/insert.php", (HttpRequest req) => WithTable(req, (name, t) =>
        {
            nextId[name] = nextId.GetValueOrDefault(name) + 1;
            var row = new Dictionary<string, string> { ["id"] = nextId[name].ToString() };
            foreach (var (field, val) in Pairs(req.Query, "field", "val"))
                if (val != "#NOT") row[field] = val;
                else row.TryAdd(field, "");
            t.Add(row);
            return Results.Text("OK");
        }));

        app.Map("/juego/update.php", (HttpRequest req) => WithTable(req, (name, t) =>
        {
            var pairs = Pairs(req.Query, "field", "val");
            foreach (var row in t.Where(r => Matches(r, req.Query)))
                foreach (var (field, val) in pairs)
                    if (val != "#NOT") row[field] = val;
            return Results.Text("OK");
        }));

        app.Map("/juego/delete.php", (HttpRequest req) => WithTable(req, (name, t) =>
        {
            t.RemoveAll(r => Matches(r, req.Query));
            return Results.Text("OK");
        }));

        app.Map("/juego/clear.php", (HttpRequest req) => WithTable(req, (name, t) =>
        {
            t.Clear();
            return Results.Text("OK");
        }));

        app.Map("/juego/select.php", (HttpRequest req) => WithTable(req, (name, t) =>
        {
            string fun = req.Query["fun"];
            if (fun != "ALL" && fun != "ROW") return Results.BadRequest("unknown fun");
            var cols = Pairs(req.Query, "val", "val").Select(p => p.Key).ToList();
            var rows = t.Where(r => fun == "ALL" || Matches(r, req.Query)).OrderByDescending(Score);
            return Results.Text(string.Join("|", rows.Select(r => string.Join("^", cols.Select(c => Get(r, c))))));
        }));

        app.Map("/juego/upload.php", async (HttpRequest req) =>
        {
            if (!req.HasFormContentType) return Results.BadRequest("expected a form");
            var form = await req.ReadFormAsync();
            var file = form.Files["uploadFile"] ?? form.Files["theFile"];
            if (file == null) return Results.BadRequest("no file");
            using var ms = new System.IO.MemoryStream();
            await file.CopyToAsync(ms);
            lock (gate) files[file.FileName] = (ms.ToArray(), string.IsNullOrEmpty(file.ContentType) ? "application/octet-stream" : file.ContentType);
            return Results.Text(file.FileName);
        });

        app.MapGet("/app/img/{**name}", (string name) =>
        {
            lock (gate)
                return files.TryGetValue(name ?? "", out var f) ? Results.File(f.Bytes, f.Type) : Results.NotFound();
        });

        app.Map("/juego/enviarCorreo.php", async (HttpRequest req) =>
        {
            if (!req.HasFormContentType) return Results.BadRequest("expected a form");
            var form = await req.ReadFormAsync();
            var mail = (form["correo"].ToString(), form["asunto"].ToString(), form["mensaje"].ToString());
            lock (gate) mails.Add(mail);
            Console.WriteLine($"[mail] to: {mail.Item1} | subject: {mail.Item2} | {mail.Item3}");
            return Results.Text("OK");
        });

        return app;
    }
}
