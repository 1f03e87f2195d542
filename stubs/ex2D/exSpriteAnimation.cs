// Stand-in for the ex2D plug-in's sprite animation player: plays clips by name on the exSprite beside it.
using System.Collections.Generic;
using UnityEngine;

public class exSpriteAnimation : MonoBehaviour
{
	public exSpriteAnimClip defaultAnimation;
	public List<exSpriteAnimClip> animations = new List<exSpriteAnimClip>();
	public bool playAutomatically;

	Dictionary<string, exSpriteAnimState> m_States;
	exSpriteAnimState m_Current;
	bool m_Playing;
	int m_Frame = -1;
	exSprite m_Sprite;
	exAtlas m_DefaultAtlas;
	int m_DefaultIndex = -1;

	exSprite sprite
	{
		get { return m_Sprite != null ? m_Sprite : (m_Sprite = GetComponent<exSprite>()); }
	}

	// Keeps the sprite it starts with for SetDefaultSprite.
	void Awake()
	{
		m_Sprite = GetComponent<exSprite>();
		if (m_Sprite != null) { m_DefaultAtlas = m_Sprite.atlas; m_DefaultIndex = m_Sprite.index; }
	}

	void Start()
	{
		if (playAutomatically) PlayDefault();
	}

	void OnEnable()
	{
		exSpriteAnimHelper.Add(this);
	}

	void OnDisable()
	{
		exSpriteAnimHelper.Remove(this);
	}

	// Steps itself only while nothing calls exSpriteAnimHelper.AllLateUpdate.
	void LateUpdate()
	{
		if (exSpriteAnimHelper.lastFrame < Time.frameCount - 1) Step(Time.deltaTime);
	}

	public exSpriteAnimState GetAnimation(string name)
	{
		if (m_States == null)
		{
			m_States = new Dictionary<string, exSpriteAnimState>();
			foreach (var clip in animations)
			{
				if (clip != null && !m_States.ContainsKey(clip.name)) m_States.Add(clip.name, new exSpriteAnimState(clip));
			}
			if (defaultAnimation != null && !m_States.ContainsKey(defaultAnimation.name)) m_States.Add(defaultAnimation.name, new exSpriteAnimState(defaultAnimation));
		}
		exSpriteAnimState state;
		return name != null && m_States.TryGetValue(name, out state) ? state : null;
	}

	public exSpriteAnimState GetCurrentAnimation()
	{
		return m_Playing ? m_Current : null;
	}

	public void Play(string name)
	{
		m_Current = GetAnimation(name);
		m_Playing = m_Current != null && m_Current.frameTimes.Count > 0;
		if (m_Current == null) return;
		m_Current.time = 0.0f;
		m_Frame = -1;
		Apply();
	}

	public void PlayDefault()
	{
		if (defaultAnimation != null) Play(defaultAnimation.name);
	}

	public void Stop()
	{
		m_Playing = false;
		if (m_Current != null) m_Current.time = 0.0f;
		m_Current = null;
		m_Frame = -1;
	}

	public bool IsPlaying(string name = null)
	{
		return m_Playing && (name == null || m_Current.name == name);
	}

	public int GetCurFrameIndex()
	{
		return m_Current == null ? -1 : m_Current.GetFrameIndex(m_Current.time);
	}

	// Shows one frame of a clip without playing it.
	public void SetFrame(string name, int frame)
	{
		var state = GetAnimation(name);
		if (state == null || frame < 0 || frame >= state.frameTimes.Count) return;
		m_Current = state;
		m_Playing = false;
		state.time = frame > 0 ? state.frameTimes[frame - 1] : 0.0f;
		m_Frame = -1;
		Apply();
	}

	public void SetDefaultSprite()
	{
		var s = sprite;
		if (s != null && m_DefaultAtlas != null) s.SetSprite(m_DefaultAtlas, m_DefaultIndex);
	}

	internal void Step(float deltaTime)
	{
		if (!m_Playing) return;
		float from = m_Current.time;
		m_Current.time += deltaTime;
		// The events whose time the step passes (a looping clip's on each pass), sent to the object's components.
		var state = m_Current;
		float speed = Mathf.Max(state.clip.speed, 0.0001f);
		foreach (var e in state.clip.eventInfos.ToArray())
		{
			float t = e.time / speed;
			if (state.clip.wrapMode == WrapMode.Loop && state.length > 0) t += Mathf.Floor(from / state.length) * state.length;
			if ((from <= t && t < state.time) || (state.clip.wrapMode == WrapMode.Loop && from <= t + state.length && t + state.length < state.time))
				SendMessage(e.methodName, e.intParam, SendMessageOptions.DontRequireReceiver);
		}
		if (m_Current != state) return;
		if (m_Current.clip.wrapMode != WrapMode.Loop && m_Current.time >= m_Current.length)
		{
			m_Current.time = m_Current.length;
			m_Playing = false;
		}
		Apply();
	}

	void Apply()
	{
		int frame = GetCurFrameIndex();
		if (frame < 0 || frame == m_Frame) return;
		m_Frame = frame;
		var fi = m_Current.clip.frameInfos[frame];
		if (sprite != null && fi.atlas != null) sprite.SetSprite(fi.atlas, fi.index);
	}
}
