using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class OnAnonymouslyInstructionsScript : MonoBehaviour {

	AsyncOperation ao;
	public GameObject startGame;
	public Image tomateH, tomateS;

	void Start () {
		tomateH.enabled=true;
		tomateS.fillAmount=0;
		startGame.SetActive(false);
		StartCoroutine(LoadNextLevel());

	}

	void Update () {
		// ao is assigned in Start, because StartCoroutine runs LoadNextLevel up to its first yield
		// immediately.
		Debug.Log("Progreso: "+ao.progress);
		Debug.Log("Esta listo? "+ao.isDone);
		tomateS.fillAmount=ao.progress;// Entre mas carga el tomate se va llenando
		// With allowSceneActivation false, progress stops at 0.9, so this marks "ready". The
		// switch happens only in ActivateScene.
		if(ao.progress >=0.9f){
			//Hace lo mismo que en el anterior script pero en este no pulsa el botoin de startGame sino que simplemente le habilita la opcion

			tomateH.enabled=false;
			tomateS.enabled=false;

			startGame.SetActive(true);


		}
	}

	IEnumerator LoadNextLevel(){
		ao=Application.LoadLevelAsync("EnemyTest");
		ao.allowSceneActivation=false;
		yield return ao;
	}
	
	public void ActivateScene(){
		ao.allowSceneActivation=true;
	}
}
