/*
 * Turns mouse or touch input into shots. Update reads the current firearm type and the booster and
 * isEnabledFirearm flags from the GameManager FSM. A press fires once, and while the button is
 * held with firearm type 2 and booster on, it fires every frame. Each shot first checks a ray from
 * Camera.allCameras[1] for an ngui-tagged collider and forwards a click event there. Otherwise it
 * casts a ray from the main camera, spawns hit or miss effects at the pointer and sends the shot
 * event to the hit collider's FSM. Spawned effects destroy themselves when their animation
 * completes.
 */
using UnityEngine;

public class FirearmEvent : MonoBehaviour
{
	Ray ray;
	RaycastHit hit;

	
	GameObject gameManager;
	PlayMakerFSM gameManagerFSM;

	private bool mouseClicked;

	private int type;
	private bool booster;

	private tk2dSpriteAnimator ani;

	GM G;
	
	private void Start ()
	{
		G = GM.Instance;
		gameManager = GameObject.Find ("GameManager");
		gameManagerFSM = gameManager.GetComponent < PlayMakerFSM > ();
		ani = GetComponent <tk2dSpriteAnimator>();
	}
	
	private void sendEventToTargetObject(string eventName)
	{
		// This ray is checked first, so an ngui-tagged collider hit here consumes the shot and
		// nothing in the game scene is hit.
		ray = Camera.allCameras [1].ScreenPointToRay (Input.mousePosition);

		if (Physics.Raycast (ray, out hit, 5000f)) {
			GM.DebugLog ("name : " + hit.collider.tag);
			if(hit.collider.tag.Equals("ngui")) {
				string myEvent = NGuiPlayMakerEvents.GetFsmEventEnumValue(NGuiPlayMakerEventsEnum.OnClickEvent);
				PlayMakerFSM fsm = hit.collider.GetComponent<PlayMakerFSM>();
				if(fsm != null) {
					fsm.SendEvent(myEvent);
				}
				return;
			}		
		} // if (Physics.Raycast (ray, out hit, 5000f))

		//CAMERA_TYPE_INGAME 을 정상적으로 찾을수 없음 그래서 임시로 Main으로 함
		//하지만 스테이지 로드중일떄 터치가 발생하면 DONTLOADSCENE 오류가 발생함
		ray = Camera.main.ScreenPointToRay (Input.mousePosition);
		if (Physics.Raycast (ray, out hit, 5000f))
		{
			GM.DebugLog("name : " + hit.collider.name);
			PlayMakerFSM fsm = hit.collider.GetComponent < PlayMakerFSM > ();
			
			//쐈을 때 이펙트
			if( hit.collider.tag.Equals("gameBackground") ) {
				// Misses on the background are counted in the stage statistics.
				G.stageSaveData.stageStatistics.backgroundShootingCount += 1;

				string clip = G.currentFirearm.missClipName;
				GM.DebugLog("clip : " + clip);
				playEffect(clip);
				// For type 2, 19 extra effects follow at 0.05 s steps, from 0.05 s to 0.95 s.
				if(G.currentFirearm.type == 2) {
					for(int i = 1; i < 20; i++ ) {
						StartCoroutine(dummyEffect(clip, i * 0.05f ));
					}
				}
			}
			else {			
				string clip = G.currentFirearm.shotClipName;
				playEffect(clip);
				if(G.currentFirearm.type == 2) {
					// This loop runs once, adding a single extra effect at 0.05 s.
					for(int i = 1; i < 2; i++ ) {
						StartCoroutine(dummyEffect(clip, i * 0.05f ));
					}
				}
				GM.DebugLog("clip : " + clip);
			}
			fsm.SendEvent(eventName);
		} // if (Physics.Raycast (ray, out hit, 5000f))
	}

	private void playEffect(string clip) {
		Vector3 position = Camera.main.ScreenToWorldPoint (new Vector3(Input.mousePosition.x, Input.mousePosition.y, Input.mousePosition.z + 1.0f ));
		GameObject effectObject = Instantiate(Resources.Load("Prefabs/dummy/effect"), position, Quaternion.identity) as GameObject;
		tk2dSpriteAnimator effect = effectObject.GetComponent<tk2dSpriteAnimator>();
		effect.Play(clip);
		effect.AnimationCompleted = this.completeAnimation;
	}

	private System.Collections.IEnumerator dummyEffect(string clip, float time) {
		
		yield return new WaitForSeconds( time );
		
		// The position is read after the wait, so delayed effects follow the pointer's current
		// spot.
		Vector3 position = Camera.main.ScreenToWorldPoint (new Vector3(Input.mousePosition.x, Input.mousePosition.y, Input.mousePosition.z + 1.0f ));
		GameObject effectObject = Instantiate(Resources.Load("Prefabs/dummy/effect"), position, Quaternion.identity) as GameObject;
		tk2dSpriteAnimator effect = effectObject.GetComponent<tk2dSpriteAnimator>();
		effect.Play(clip);
		effect.AnimationCompleted = this.completeAnimation;
		GM.DebugLog("time : " + time );
	}
	

	private void completeAnimation(tk2dSpriteAnimator ani, tk2dSpriteAnimationClip clip)	{
		Destroy(ani.gameObject);
	}


	private void Update ()
	{
		type = G.currentFirearm.type;
		booster = gameManagerFSM.FsmVariables.GetFsmBool ("booster").Value;
		bool isEnabledFirearm = gameManagerFSM.FsmVariables.GetFsmBool ("isEnabledFirearm").Value;
		
		if (Input.GetMouseButtonDown (0)) {
			GM.DebugLog ( Input.GetMouseButtonDown (0).ToString () );
			mouseClicked = true;
			//stage clear or game over 는 입력을 받지 않는다.
			if( isEnabledFirearm == true ) {					
				sendEventToTargetObject ("공격받음");
				// Returning here keeps the held-fire check below from sending a second event on
				// the press frame.
				return;
			}
		} else if (Input.GetMouseButtonUp (0)) {
			mouseClicked = false;
		} // if (Input.GetMouseButtonDown (0))
		
		//기관총일때 부스터를 누르면 버튼이 눌러진 상태로 머물기 때문에
		if ( mouseClicked == true ) {
			if( type == 2 && booster == true && isEnabledFirearm == true ) {
				sendEventToTargetObject ("공격받음");
			}
		}
	} // void Update ()
} // public class FirearmEvent : MonoBehaviour
