/*
 * Drives a cat riding a tram. The tram either starts parked or slides from m_endPos to m_startPos,
 * then the cat idles with random flips and glad animations until it is tapped. Update runs the
 * action state machine first, which may switch the animation type, and then the animation step,
 * which restarts clips when they stop and counts down repeats in m_animeCount.
 */
using UnityEngine;
using System.Collections;

public class TramCatController : MonoBehaviour {

	private enum ActionState{
		NONE,
		IDLE,
		FLIP,
		GLAD,
		MAX
	};

	private enum AnimeType{
		NONE,
		IDLE_FRONT,
		IDLE_BACK,
		GLAD,
		MAX
	};

	/// <summary>
	/// Readonly false, so every animation switch below keeps the apron sprite hidden.
	/// </summary>
	private readonly bool IS_APRON_ENABLE = false;

	[SerializeField] private Vector3 m_startPos;
	[SerializeField] private Vector3 m_endPos;
	[SerializeField] private exSprite m_catSprite;
	[SerializeField] private exSprite m_apronSprite;
	[SerializeField] private ParticleEmitter m_particle;

	private AnimeType 	m_animeType;
	private ActionState m_actionState;
	private System.Action m_onTapped;
	private UnityEngine.Transform m_cacheTrans;

	private exSpriteAnimation m_catAnime;
	private exSpriteAnimation m_apronAnime;

	/// <summary>
	/// Remaining plays of the current animation; -1 means no count, so idle-front loops on.
	/// </summary>
	private int	m_animeCount;

	/// <summary>
	/// Frames left before IDLE picks the next random action.
	/// </summary>
	private int m_actionCtr;

	private void Awake(){
		m_cacheTrans = transform;
		m_catAnime = m_catSprite.GetComponent<exSpriteAnimation>();
		m_apronAnime = m_apronSprite.GetComponent<exSpriteAnimation>();
	}

    /// <summary>
    /// initialize the tram.
    /// </summary>
    /// <param name="isIdle">if set to <c>true</c> is idle.</param>
    /// <param name="_onTapped">On tapped.</param>
	public void Initialize(bool isIdle, System.Action _onTapped){
		// An idle tram is placed at m_startPos with both states left at NONE, so neither Update
		// step acts on it. Otherwise the tram enters from m_endPos.
		m_onTapped = _onTapped;

		if(isIdle){
			transform.position = m_startPos;
		}else{
			transform.position = m_endPos;
			FieldIn();
		}
	}

	private void FieldIn(){
		m_apronSprite.enabled = false;
		m_catSprite.HFlip();
		m_apronSprite.HFlip();
		m_animeType = AnimeType.IDLE_FRONT;
		m_animeCount = -1;
		// Slides to m_startPos over 4 seconds, then turns on the particles, starts idling and
		// plays glad twice before returning to idle-front.
		StartCoroutine(MoveTram(m_startPos, 4f, () => {
			m_particle.emit = true;
			m_actionState = ActionState.IDLE;
			m_animeType = AnimeType.GLAD;
			m_animeCount = 2;
		}));
	}

	private void Update(){
		UpdateCatAction();
		UpdateAnimation();
	}

	private void UpdateCatAction(){
		switch(m_actionState){
		case ActionState.IDLE:
			m_actionCtr--;
			if(m_actionCtr < 0){
				// Integer Random.Range excludes its upper bound, so the wait is 100 to 249 frames
				// and the next action is FLIP or GLAD (values 2 and 3).
				m_actionCtr = Random.Range(50, 200) + 50;
				int n = Random.Range((int)ActionState.FLIP, (int)ActionState.MAX);
				m_actionState = (ActionState)n;
			}
			break;
		case ActionState.FLIP:
			// The flip happens once, then the state returns to IDLE.
			m_catSprite.HFlip();
			m_apronSprite.HFlip();
			m_actionState = ActionState.IDLE;
			break;
		case ActionState.GLAD:
			m_animeType = AnimeType.GLAD;
			m_animeCount = 1;
			m_actionState = ActionState.IDLE;
			break;
		}
	}

	private void UpdateAnimation(){
		switch(m_animeType){
		case AnimeType.IDLE_FRONT:
			if(!m_catAnime.IsPlaying("waitflont")){
				m_apronSprite.enabled = IS_APRON_ENABLE;
				m_catAnime.Play("waitflont");
				m_apronAnime.Stop();
				m_apronAnime.Play("APRON_waitfront");
			}
			break;
		case AnimeType.IDLE_BACK:
			if(!m_catAnime.IsPlaying("waitback")){
				m_catAnime.Play("waitback");
				if(m_animeCount != -1){
					m_animeCount --;
					if(m_animeCount <= 0){
						m_animeType = AnimeType.IDLE_FRONT;
					}
				}
			}
			break;
		case AnimeType.GLAD:
			// The count drops each time the clip is not playing, before it replays. Starting at 2,
			// it plays at 1 and at 0, then reaches -1 and returns to idle-front, so the count
			// equals the number of plays.
			if(!m_catAnime.IsPlaying("glad_noEvent")){
				if(m_animeCount >= 0){
					m_animeCount --;
					if(m_animeCount < 0){
						m_animeType = AnimeType.IDLE_FRONT;
						break;
					}
				}
				m_apronSprite.enabled = IS_APRON_ENABLE;
				m_catAnime.Play("glad_noEvent");
				m_apronAnime.Play("APRON_glad");
			}
			break;
		}
	}

	private IEnumerator MoveTram(Vector3 _target, float _time, System.Action _onComplete){
		float t = 0f;
		Vector3 _base = m_cacheTrans.position;
		Vector3 v = _target - _base;
		while(t <= _time){
			yield return null;
			// Sine ease-out: halfway through _time the tram has covered sin(π/4), about 71% of the
			// distance. After the loop it snaps exactly to the target, then runs the callback.
			m_cacheTrans.position = _base + v * Mathf.Sin(t/_time * Mathf.PI * 0.5f);
			t += Time.deltaTime;
		}
		m_cacheTrans.position = _target;

		if(_onComplete != null){
			_onComplete();
		}
	}

	public void OnTapped(){
		// Restores the unflipped facing, stops the particles and sets NONE so no further random
		// actions run, then calls the tap callback.
		if(m_catSprite.isHFlipped){
			m_catSprite.HFlip();
			m_apronSprite.HFlip();
		}
		m_particle.emit = false;
		m_actionState = ActionState.NONE;
		if(m_onTapped != null){
			m_onTapped();
		}
	}
}
