/*
 * Scrolls a column of note blocks down past a fixed line to test-play a parsed song. SetupWithSong
 * lays every score out on one timeline, where a block's y position is its period times
 * PERIOD_LENGTH. It queues the blocks for each lane in the Scheduling lists and spawns only the
 * first 20 of each. Update moves NodeContainer down every frame; any live block whose position
 * falls below NodeSoundCheckerPosition is handled, destroyed and replaced by the next queued block
 * of its lane. Breaker nodes are all created up front, and they change the scroll speed or end the
 * song when they cross the line.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TPlayPanel : SingletonMono<Playfield>
{
	/// <summary>
	/// Height in local units of one period, so y = period * 60; one period spans the BaseBeats
	/// beats of its paragraph.
	/// </summary>
	public static float PERIOD_LENGTH = 60.0f;

	public Transform NodeContainer;

	public TSongNode_Score PrototypeNode_Score;
	public TSongNode_Songbreak PrototypeNode_Songbreak;
	public TSongNode_Parabreak PrototypeNode_Parabreak;
	
	public TSongNode_GScore PrototypeNode_GScore;

	/// <summary>
	/// Units per second that NodeContainer moves down. Update does nothing while this is zero, and
	/// it stays zero until SetupWithSong sets it.
	/// </summary>
	private float ScrollDownVelocity = 0.0f;
	public List<TSongNode> SongBreakers = new List<TSongNode>();

	/// <summary>
	/// Pending queues for lanes 0–3: blocks not yet spawned, taken front-first by PushScoreNode.
	/// </summary>
	public List<SchedulingScoreNode>
		SchedulingScoreLine00 = new List<SchedulingScoreNode>();

	public List<SchedulingScoreNode>
		SchedulingScoreLine01 = new List<SchedulingScoreNode>();

	public List<SchedulingScoreNode>
		SchedulingScoreLine02 = new List<SchedulingScoreNode>();

	public List<SchedulingScoreNode>
		SchedulingScoreLine03 = new List<SchedulingScoreNode>();

	public List<SchedulingGScoreNode>
		SchedulingGscoreLine = new List<SchedulingGScoreNode>();

	/// <summary>
	/// Live blocks for each lane; each removed block is replaced from the matching Scheduling list.
	/// </summary>
	public List<TSongNode>
		CurrentScoreLine00 = new List<TSongNode>();

	public List<TSongNode>
		CurrentScoreLine01 = new List<TSongNode>();

	public List<TSongNode>
		CurrentScoreLine02 = new List<TSongNode>();

	public List<TSongNode>
		CurrentScoreLine03 = new List<TSongNode>();

	public List<TSongNode>
		CurrentGScoreLine = new List<TSongNode>();

	private float ScrollDownSpeedScale = 1.0f;
	private Song CurrentSong = null;
	/// <summary>
	/// Crossing line in the panel's local space, set by SetupWithSong to half the panel height
	/// below its pivot.
	/// </summary>
	private Vector3 NodeSoundCheckerPosition = Vector3.zero;

	public UnityEngine.Events.UnityAction FinishCallback;

	private void Awake()
	{
	}

	private void Start()
	{
	}

	public float SpeedScale
	{
		get { return ScrollDownSpeedScale; }
	}

	private void SetupSpeedScale(float scale)
	{
		ScrollDownSpeedScale = scale;
	}

	/// <summary>
	/// Reused buffer: crossed nodes are collected here and removed after each loop, because
	/// removing from a List during a foreach over it throws.
	/// </summary>
	List<TSongNode> TempRemovingNodes = new List<TSongNode>();

	/// <summary>
	/// Lanes are checked in a fixed order: the G lane, lanes 0–3, then the breakers. A node counts
	/// as crossed when its y, converted into this panel's local space, is below the line. It is
	/// then handled, marked played and destroyed in the same frame.
	/// </summary>
	private void Update()
	{
		if (CurrentSong != null && ScrollDownVelocity > 0.0f)
		{
			// Example: velocity 30, scale 1 and a 0.02 s frame move the container 0.6 units down.
			NodeContainer.transform.localPosition +=
				Vector3.down * ScrollDownVelocity * Time.deltaTime * ScrollDownSpeedScale;

			TempRemovingNodes.Clear();
			foreach (TSongNode node in CurrentGScoreLine)
			{
				if (node == null)
					continue;
				if (node.Played)
					continue;
				if (transform.InverseTransformPoint(node.transform.position).y < NodeSoundCheckerPosition.y)
				{
					HandleSongNode(node);
					node.CheckPlayed();
					TempRemovingNodes.Add(node);
				}
			}

			// One replacement for each removed block keeps the lane's live count steady until its
			// queue runs dry.
			foreach (TSongNode node in TempRemovingNodes)
			{
				CurrentGScoreLine.Remove(node);
				Destroy(node.gameObject);
				PushGScoreNode();
			}

			TempRemovingNodes.Clear();
			foreach (TSongNode node in CurrentScoreLine00)
			{
				if (node == null)
					continue;
				if (node.Played)
					continue;
				if (transform.InverseTransformPoint(node.transform.position).y < NodeSoundCheckerPosition.y)
				{
					HandleSongNode(node);
					node.CheckPlayed();
					TempRemovingNodes.Add(node);
				}
			}

			foreach (TSongNode node in TempRemovingNodes)
			{
				CurrentScoreLine00.Remove(node);
				Destroy(node.gameObject);
				PushScoreNode(SchedulingScoreLine00);
			}

			TempRemovingNodes.Clear();
			foreach (TSongNode node in CurrentScoreLine01)
			{
				if (node == null)
					continue;
				if (node.Played)
					continue;
				if (transform.InverseTransformPoint(node.transform.position).y < NodeSoundCheckerPosition.y)
				{
					HandleSongNode(node);
					node.CheckPlayed();
					TempRemovingNodes.Add(node);
				}
			}

			foreach (TSongNode node in TempRemovingNodes)
			{
				CurrentScoreLine01.Remove(node);
				Destroy(node.gameObject);
				PushScoreNode(SchedulingScoreLine01);
			}

			TempRemovingNodes.Clear();
			foreach (TSongNode node in CurrentScoreLine02)
			{
				if (node == null)
					continue;
				if (node.Played)
					continue;
				if (transform.InverseTransformPoint(node.transform.position).y < NodeSoundCheckerPosition.y)
				{
					HandleSongNode(node);
					node.CheckPlayed();
					TempRemovingNodes.Add(node);
				}
			}

			foreach (TSongNode node in TempRemovingNodes)
			{
				CurrentScoreLine02.Remove(node);
				Destroy(node.gameObject);
				PushScoreNode(SchedulingScoreLine02);
			}

			TempRemovingNodes.Clear();
			foreach (TSongNode node in CurrentScoreLine03)
			{
				if (node == null)
					continue;
				if (node.Played)
					continue;
				if (transform.InverseTransformPoint(node.transform.position).y < NodeSoundCheckerPosition.y)
				{
					HandleSongNode(node);
					node.CheckPlayed();
					TempRemovingNodes.Add(node);
				}
			}

			foreach (TSongNode node in TempRemovingNodes)
			{
				CurrentScoreLine03.Remove(node);
				Destroy(node.gameObject);
				PushScoreNode(SchedulingScoreLine03);
			}

			TempRemovingNodes.Clear();
			foreach (TSongNode node in SongBreakers)
			{
				if (node == null)
					continue;
				if (node.Played)
					continue;
				if (transform.InverseTransformPoint(node.transform.position).y < NodeSoundCheckerPosition.y)
				{
					HandleSongNode(node);
					node.CheckPlayed();
					TempRemovingNodes.Add(node);
				}
			}

			// Breakers have no queue, so nothing is spawned in their place.
			foreach (TSongNode node in TempRemovingNodes)
			{
				SongBreakers.Remove(node);
				Destroy(node.gameObject);
			}
		}
	}

	/// <summary>
	/// Matches exact runtime types with ==, so a subclass of these node types matches none of the
	/// branches. Score blocks do nothing here.
	/// </summary>
	public void HandleSongNode(TSongNode node)
	{
		if (node.GetType() == typeof(TSongNode_Score))
		{
		}

		if (node.GetType() == typeof(TSongNode_Parabreak))
		{
			TSongNode_Parabreak _node = (TSongNode_Parabreak) node;
			// Sets the speed from this paragraph's BaseBeat. Example: PERIOD_LENGTH 60,
			// BeatBaseTime 0.5 and BaseBeat 4 give 60/0.5/4 = 30 units/s, so one 60-unit period
			// passes in 2 s, which is 4 beats of 0.5 s.
			ScrollDownVelocity = TPlayPanel.PERIOD_LENGTH
			                     / CurrentSong.BeatBaseTime / _node.BaseBeat;
		}

		if (node.GetType() == typeof(TSongNode_Songbreak))
		{
			// Runs the finish callback and destroys the panel; see Quit.
			Quit();
		}

		if (node.GetType() == typeof(TSongNode_GScore))
		{
			TSongNode_GScore _node = (TSongNode_GScore) node;

			// The main score plays at once with true as its fourth argument; each sub-score plays
			// later with false.
			SongParser.PlayScoreNode(_node.Score.MainScore.CoreNode, _node.Score.MainScore.Length,
				CurrentSong.BeatBaseTime, true, ScrollDownSpeedScale);
			foreach (GSubScore subscore in _node.Score.SubScores)
			{
				GSubScore tempscore = subscore;
				DG.Tweening.Sequence delaySequence = DOTween.Sequence();
				// Delay is in beats; BeatBaseTime turns it into seconds and the speed scale
				// shortens it. Example: Delay 2, BeatBaseTime 0.5 and scale 2 wait 0.5 s. The
				// interval is fixed when the tween is built.
				delaySequence.AppendInterval(tempscore.Delay *
				                             CurrentSong.BeatBaseTime / ScrollDownSpeedScale);
				delaySequence.AppendCallback(() =>
				{
					SongParser.PlayScoreNode(tempscore.Score.CoreNode, tempscore.Score.Length,
						CurrentSong.BeatBaseTime, false, ScrollDownSpeedScale);
				});
			}
		}
	}

	public void ScheduleGScoreNode(GSongScore score, float baseBeat, float period)
	{
		SchedulingGScoreNode node = new SchedulingGScoreNode();
		node.score = score;
		node.baseBeat = baseBeat;
		node.period = period;
		SchedulingGscoreLine.Add(node);
	}

	/// <summary>
	/// stt picks the lane, 0–3; any other value logs a message and the node is not queued.
	/// </summary>
	public void ScheduleScoreNode(SongScore score, int stt, bool main, float baseBeat, float period)
	{
		SchedulingScoreNode node = new SchedulingScoreNode();
		node.score = score;
		node.stt = stt;
		node.main = main;
		node.baseBeat = baseBeat;
		node.period = period;

		if (stt == 0)
		{
			SchedulingScoreLine00.Add(node);
		}
		else if (stt == 1)
		{
			SchedulingScoreLine01.Add(node);
		}
		else if (stt == 2)
		{
			SchedulingScoreLine02.Add(node);
		}
		else if (stt == 3)
		{
			SchedulingScoreLine03.Add(node);
		}
		else
		{
			Debug.Log("Something wrong");
		}
	}

	/// <summary>
	/// Spawns the front entry of a lane queue and removes it. An empty queue is a no-op, which is
	/// how a lane stops refilling at its end.
	/// </summary>
	void PushScoreNode(List<SchedulingScoreNode> array)
	{
		if (array.Count == 0)
			return;
		SchedulingScoreNode node = array[0];
		GenerateScoreNode(node.score, node.stt, node.main, node.baseBeat, node.period);
		array.RemoveAt(0);
	}

	void PushGScoreNode()
	{
		if (SchedulingGscoreLine.Count == 0)
			return;
		SchedulingGScoreNode node = SchedulingGscoreLine[0];
		GenerateGScoreNode(node.score, node.baseBeat, node.period);
		SchedulingGscoreLine.RemoveAt(0);
	}

	/// <summary>
	/// Same layout as GenerateScoreNode, but in a single lane at x 150 and sized from the main
	/// score's length. The size must be set before SetSongScore, which divides that height among
	/// the sub-score blocks.
	/// </summary>
	public void GenerateGScoreNode(GSongScore score, float baseBeat, float period)
	{
		float myPosX = 150.0f;
		float myPosY = 0.0f;

		myPosY = period * TPlayPanel.PERIOD_LENGTH;

		TSongNode_GScore newNode = Instantiate(PrototypeNode_GScore).GetComponent<TSongNode_GScore>();

		newNode.transform.SetParent(NodeContainer.transform, false);
		newNode.transform.localPosition = new Vector2(myPosX, myPosY);
		newNode.GetComponent<RectTransform>().sizeDelta =
			new Vector2(newNode.GetComponent<RectTransform>().rect.size.x,
				(score.MainScore.Length / baseBeat * TPlayPanel.PERIOD_LENGTH) - 2);

		newNode.SetSongScore(score);
		CurrentGScoreLine.Add(newNode);
	}

	public void GenerateScoreNode(SongScore score, int stt, bool main, float baseBeat, float period)
	{
		// Lane x positions are 70 units apart, from -260 to -50; an stt outside 0–3 leaves x at 0.
		float myPosX = 0.0f;
		float myPosY = 0.0f;

		if (stt == 0)
		{
			myPosX = -260.0f;
		}

		if (stt == 1)
		{
			myPosX = -190.0f;
		}

		if (stt == 2)
		{
			myPosX = -120.0f;
		}

		if (stt == 3)
		{
			myPosX = -50.0f;
		}

		myPosY = period * TPlayPanel.PERIOD_LENGTH;

		TSongNode_Score newNode = Instantiate(PrototypeNode_Score).GetComponent<TSongNode_Score>();

		newNode.transform.SetParent(NodeContainer.transform, false);
		newNode.transform.localPosition = new Vector2(myPosX, myPosY);
		// Height is Length / baseBeat periods minus 2 units of gap. Example: Length 2 and baseBeat
		// 4 give 0.5 * 60 - 2 = 28.
		newNode.GetComponent<RectTransform>().sizeDelta =
			new Vector2(newNode.GetComponent<RectTransform>().rect.size.x,
				(score.Length / baseBeat * TPlayPanel.PERIOD_LENGTH) - 2);

		newNode.SetSongScore(score, main);
		if (stt == 0)
		{
			CurrentScoreLine00.Add(newNode);
		}
		else if (stt == 1)
		{
			CurrentScoreLine01.Add(newNode);
		}
		else if (stt == 2)
		{
			CurrentScoreLine02.Add(newNode);
		}
		else if (stt == 3)
		{
			CurrentScoreLine03.Add(newNode);
		}
		else
		{
			// The block is then held in no live list, so Update never checks or removes it.
			Debug.Log("Something wrong");
		}
	}

	/// <summary>
	/// A paragraph breaker sits at x 0 at the paragraph's start period and stores its BaseBeats,
	/// which HandleSongNode uses to set the speed.
	/// </summary>
	public void GenerateParabreak(SongParagraph paragraph, float period)
	{
		TSongNode_Parabreak newNode = Instantiate(PrototypeNode_Parabreak).GetComponent<TSongNode_Parabreak>();
		newNode.transform.SetParent(NodeContainer.transform, false);
		newNode.transform.localPosition = new Vector2(0.0f, period * TPlayPanel.PERIOD_LENGTH);
		newNode.SetupWithParagraph(paragraph);

		SongBreakers.Add(newNode);
	}

	public void GenerateParabreak(GSongParagraph paragraph, float period)
	{
		TSongNode_Parabreak newNode = Instantiate(PrototypeNode_Parabreak).GetComponent<TSongNode_Parabreak>();
		newNode.transform.SetParent(NodeContainer.transform, false);
		newNode.transform.localPosition = new Vector2(0.0f, period * TPlayPanel.PERIOD_LENGTH);
		newNode.SetupWithParagraph(paragraph);

		SongBreakers.Add(newNode);
	}

	/// <summary>
	/// Marks the end of the timeline; crossing it ends play through Quit.
	/// </summary>
	public void GenerateSongbreak(float period)
	{
		TSongNode_Songbreak newNode = Instantiate(PrototypeNode_Songbreak).GetComponent<TSongNode_Songbreak>();
		newNode.transform.SetParent(NodeContainer.transform, false);
		newNode.transform.localPosition = new Vector2(0.0f, period * TPlayPanel.PERIOD_LENGTH);

		SongBreakers.Add(newNode);
	}

	/// <summary>
	/// Each paragraph starts at temp_period, and every lane restarts from there, so the lanes run
	/// in parallel. Each score advances its lane by Length / BaseBeats periods. For example, with
	/// BaseBeats 4, lengths 2, 2 and 4 start at 0, 0.5 and 1.0 past the paragraph start.
	/// </summary>
	private void SetupScore(Song song)
	{
		float temp_period = 0.0f;
		float p;

		foreach (SongParagraph paragraph in song.Paragraphs)
		{
			p = temp_period;

			GenerateParabreak(paragraph, temp_period);

			foreach (SongBar bar in paragraph.MainLine.SongBars)
			{
				foreach (SongScore score in bar.BarScores)
				{
					ScheduleScoreNode(score, 0, true, paragraph.BaseBeats, p);
					p += score.Length / paragraph.BaseBeats;
				}
			}

			p = temp_period;
			foreach (SongBar bar in paragraph.SubLine00.SongBars)
			{
				foreach (SongScore score in bar.BarScores)
				{
					ScheduleScoreNode(score, 1, false, paragraph.BaseBeats, p);
					p += score.Length / paragraph.BaseBeats;
				}
			}

			p = temp_period;
			// SubLine01 and SubLine02 may be null and are then skipped; MainLine and SubLine00
			// must be present.
			if (paragraph.SubLine01 != null)
			{
				foreach (SongBar bar in paragraph.SubLine01.SongBars)
				{
					foreach (SongScore score in bar.BarScores)
					{
						ScheduleScoreNode(score, 2, false, paragraph.BaseBeats, p);
						p += score.Length / paragraph.BaseBeats;
					}
				}
			}

			p = temp_period;
			if (paragraph.SubLine02 != null)
			{
				foreach (SongBar bar in paragraph.SubLine02.SongBars)
				{
					foreach (SongScore score in bar.BarScores)
					{
						ScheduleScoreNode(score, 3, false, paragraph.BaseBeats, p);
						p += score.Length / paragraph.BaseBeats;
					}
				}
			}

			// The next paragraph starts after this one's full length, whatever each lane added up
			// to.
			temp_period += paragraph.Length() / paragraph.BaseBeats;
		}

		GenerateSongbreak(temp_period);
	}

	/// <summary>
	/// Builds the G lane from a GSong made from the same song, with its own paragraph and end
	/// breakers.
	/// </summary>
	private void SetupGScore(Song song)
	{
		GSong gsong = GSong.ParseFromSong(song);
		float temp_period = 0.0f;
		// Unlike in SetupScore, p is not reset for each paragraph, so G nodes are placed back to
		// back across the whole song.
		float p = 0.0f;

		foreach (GSongParagraph paragraph in gsong.Paragraphs)
		{
			GenerateParabreak(paragraph, temp_period);
			foreach (var node in paragraph.Nodes)
			{
				ScheduleGScoreNode(node, paragraph.BaseBeats, p);
				p += node.MainScore.Length / paragraph.BaseBeats;
			}

			temp_period += paragraph.Length() / paragraph.BaseBeats;
		}

		GenerateSongbreak(temp_period);
	}

	/// <summary>
	/// Needs at least one paragraph, because the starting speed comes from the first one before any
	/// breaker is crossed. Both layouts go onto the same container and timeline.
	/// </summary>
	public void SetupWithSong(Song song, UnityEngine.Events.UnityAction callback)
	{
		// setup all component
		CurrentSong = song;

		NodeSoundCheckerPosition = new Vector2(0.0f, -(this.transform.GetComponent<RectTransform>().rect.height / 2));
		ScrollDownVelocity = TPlayPanel.PERIOD_LENGTH / CurrentSong.BeatBaseTime / CurrentSong.Paragraphs[0].BaseBeats;

		FinishCallback = callback;

		SetupScore(song);
		SetupGScore(song);

		// Spawns up to 20 blocks per lane. The rest are spawned one at a time as earlier blocks
		// are removed.
		for (int i = 0; i < 20; i++)
		{
			PushGScoreNode();
			PushScoreNode(SchedulingScoreLine00);
			PushScoreNode(SchedulingScoreLine01);
			PushScoreNode(SchedulingScoreLine02);
			PushScoreNode(SchedulingScoreLine03);
		}
	}

	public void Quit()
	{
		// Destroy takes effect at frame end, so the callback below still runs. It is cleared, so the
		// second end-of-song breaker (SetupGScore makes one too) passing in the same frame does not
		// run it again.
		Destroy(this.gameObject);

		if (FinishCallback != null)
			FinishCallback();
		FinishCallback = null;
	}

	public void GetLongPressEffectAtScreenPos(Vector2 screenPos)
	{
	}
}
