/*
 * Plays keyed sequences of objects, showing one target at a time for its own duration. Play finds
 * a Data entry by index or key and hands it to _Play, which starts or resumes it. While the state
 * is RUN, Update advances the position, switching the active object and, if enabled, mirroring its
 * sprite. The completion callback fires at the end of each pass, looping passes included, and on
 * Stop.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SequencialAnime : MonoBehaviour
{
	[Serializable]
	public class Part
	{
		/// <summary>
		/// The object shown for this step; time is the number of seconds it stays before the next
		/// step.
		/// </summary>
		public GameObject target;

		public float time;
	}

	[Serializable]
	public class Data
	{
		public string key;

		public List<SequencialAnime.Part> sequence;
	}

	public enum State
	{
		IDLE,
		RUN,
		PAUSE
	}

	[SerializeField]
	private bool m_isAutoFlip;

	[SerializeField]
	private List<SequencialAnime.Data> m_animeSeq = new List<SequencialAnime.Data>();

	private GameObject m_current;

	private SequencialAnime.State m_state;

	private SequencialAnime.Data m_curData;

	private float m_time;

	private int m_seq;

	private bool m_isLoop;

	private bool m_isFlip;

	private Action m_onComplete;

	public int GetCurrentNo()
	{
		return this.m_seq;
	}

	public bool IsPlaying()
	{
		return this.m_state == SequencialAnime.State.RUN;
	}

	public bool IsPlaying(string key)
	{
		return this.IsPlaying() && this.m_curData.key == key;
	}

	/// <summary>
	/// Indices at or past the end of the list are ignored.
	/// </summary>
	public void Play(int no, bool isLoop = false, Action _onComplete = null)
	{
		if (no >= this.m_animeSeq.Count) {
			return;
		}
		this._Play(this.m_animeSeq[no], isLoop, _onComplete);
	}

	/// <summary>
	/// Plays the first entry whose key matches; an unknown key does nothing.
	/// </summary>
	public void Play(string key, bool isLoop = false, Action _onComplete = null)
	{
		using (List<SequencialAnime.Data>.Enumerator enumerator = this.m_animeSeq.GetEnumerator()) {
			while (enumerator.MoveNext()) {
				SequencialAnime.Data animeData = enumerator.Current;
				if (animeData.key == key) {
					this._Play(animeData, isLoop, _onComplete);
					break;
				}
			}
		}
	}

	public void FlipLR(bool reverse)
	{
		// The value is only stored here and takes effect on the next shown object or Play.
		this.m_isFlip = reverse;
	}

	private void SetFlip()
	{
		if (!this.m_isAutoFlip) {
			return;
		}
		exSprite sprite = this.m_current.GetComponent<exSprite>();
		if (sprite != null && ((this.m_isFlip && !sprite.isHFlipped) || (!this.m_isFlip && sprite.isHFlipped))) {
			sprite.HFlip();
		}
	}

	private void _Play(SequencialAnime.Data _data, bool isLoop, Action _onComplete)
	{
		// A new sequence starts when nothing is current or the previous one has ended. While a
		// sequence is held, a call resumes it and keeps its loop flag and position, replacing only
		// the completion callback. Call Reset first to switch sequences.
		if (this.m_state == SequencialAnime.State.IDLE || this.m_curData == null || this.m_current == null) {
			// The old sequence's shown object is hidden before the new sequence's first target is
			// activated.
			if (this.m_current != null) {
				this.m_current.SetActive(false);
			}
			this.m_time = 0f;
			this.m_isLoop = isLoop;
			this.m_seq = 0;
			this.m_curData = _data;
			this.m_current = _data.sequence[0].target;
		}
		this.m_state = SequencialAnime.State.RUN;
		this.m_onComplete = _onComplete;
		this.m_current.SetActive(true);
		this.SetFlip();
	}

	public void Pause()
	{
		this.m_state = SequencialAnime.State.PAUSE;
	}

	public void Resume()
	{
		this.m_state = SequencialAnime.State.RUN;
	}

	/// <summary>
	/// Acts only while running: the current object is left active or hidden according to the
	/// argument, the state becomes idle, and the callback fires.
	/// </summary>
	public void Stop(bool active = true)
	{
		if (this.m_state == SequencialAnime.State.RUN) {
			this.m_current.SetActive(active);
			this.m_state = SequencialAnime.State.IDLE;
			if (this.m_onComplete != null) {
				this.m_onComplete();
			}
		}
	}

	/// <summary>
	/// Clears the sequence without hiding the current object, so the next Play starts over instead
	/// of resuming.
	/// </summary>
	public void Reset()
	{
		this.m_state = SequencialAnime.State.IDLE;
		this.m_curData = null;
		this.m_current = null;
		this.m_onComplete = null;
	}

	private void Update()
	{
		if (this.m_state == SequencialAnime.State.RUN) {
			this.UpdateAnime();
		}
	}

	/// <summary>
	/// At most one step advances per frame, and leftover time carries over. With steps of 0.5 s and
	/// a 0.6 s frame, m_time becomes 0.1 and step 1 is shown.
	/// </summary>
	private void UpdateAnime()
	{
		this.m_time += Time.deltaTime;
		if (this.m_time >= this.m_curData.sequence[this.m_seq].time) {
			this.m_time -= this.m_curData.sequence[this.m_seq].time;
			this.m_seq++;
			if (this.m_seq >= this.m_curData.sequence.Count) {
				this.m_seq = 0;
				// A finished non-looping sequence goes idle at position 0 with its last object
				// still shown.
				if (!this.m_isLoop) {
					this.m_state = SequencialAnime.State.IDLE;
				} else {
					this.ShowNextObject();
				}
				if (this.m_onComplete != null) {
					this.m_onComplete();
				}
			} else {
				this.ShowNextObject();
			}
		}
	}

	/// <summary>
	/// SetFlip runs for every newly shown object, so the mirroring keeps following m_isFlip as
	/// steps change.
	/// </summary>
	private void ShowNextObject()
	{
		this.m_current.SetActive(false);
		this.m_current = this.m_curData.sequence[this.m_seq].target;
		this.m_current.SetActive(true);
		this.SetFlip();
	}
}
