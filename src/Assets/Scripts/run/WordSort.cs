/*
 * Keeps the static review queue of word ids for one lesson and reorders it as answers come in.
 * InitWord must run first: it fills WordQueue either with a fresh shuffle of the lesson's words or
 * by parsing the lesson's saved comma list, and registers each distinct id in TmpWordList for
 * per-session wrong counts. Callers then read the head with GetNextWord and report it with
 * SetResult, which removes the head, reinserts missed words a few places later and writes the
 * queue back to CurrentLesson.WordQueue via GetWordQueue. IsWordRemember reports a word as learned
 * once no copy of it remains in the queue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WordSort
{
	static AppData.LessonInfo CurrentLesson = new AppData.LessonInfo();
	static List<int> WordQueue;
	static System.Random rand = new System.Random ();
	static int MemoryEngine = 0;

	/// <summary>
	/// Per-session record: TmpWrongTimes counts misses since InitWord, separately from the
	/// lesson-wide WrongTimes.
	/// </summary>
	public class TmpWordInfo
	{
		public int WordId;
		public int TmpWrongTimes;
	}

	static List<TmpWordInfo> TmpWordList;

	public WordSort ()
	{
	}

	public string Test(string input)
	{
		return "OK";
	}

	public static int InitWord(AppData.LessonInfo currentLesson, bool isFirst, int memoryEngine)
	{
		CurrentLesson = currentLesson;
		WordQueue = new List<int> ();

		TmpWordList = new List<TmpWordInfo> ();

		MemoryEngine = memoryEngine;

		if (isFirst)
		{
			// sortType 1 draws words from DifficultVocabulary and FocusList; 0, which is also the
			// result when no branch matches, draws from the whole WordList.
			int sortType = 0;

			if (CurrentLesson.StudyLoop > 0) 
			{
				//自动化学习课程
				if (currentLesson.BoxId == Global.INITBOX || currentLesson.BoxId == Global.ALLBOX || currentLesson.BoxId == Global.WHITEBOX || currentLesson.BoxId == Global.YELLOWBOX)  
				{
					sortType = 0;
				} 
				else if (currentLesson.BoxId == Global.GREENBOX ||  CurrentLesson.BoxId == Global.BLUEBOX)
				{
					sortType = 1;
				} 
			} 
			else if (CurrentLesson.BookType == Global.BOOKTYPE_FOLLOW) 
			{
				//原生课程
				sortType = 0;
			} 
			else if (CurrentLesson.BookType == Global.BOOKTYPE_QUICK) 
			{
				//复习课程
				if (CurrentLesson.BoxId == Global.WHITEBOX || CurrentLesson.BoxId == Global.YELLOWBOX)
				{
					sortType = 0;
				} 
				else if (CurrentLesson.BoxId == Global.GREENBOX || CurrentLesson.BoxId == Global.BLUEBOX) 
				{
					sortType = 1;
				}
			}

			if (sortType == 1) 
			{
				System.Random rand = new System.Random ();
				List<int> TmpWordSort = new List<int> ();

				foreach (int w in CurrentLesson.DifficultVocabulary) 
				{
					TmpWordSort.Add (w);
				}

				foreach (int w in CurrentLesson.FocusList) 
				{
					TmpWordSort.Add (w);
				}

				// Builds a random permutation of the indices 0..max-1 by redrawing each index
				// until it is unused; max 0 leaves both lists empty.
				List<int> TmpWordRand = new List<int> ();
				int max = TmpWordSort.Count;
				for (int i = 0; i < max; i++) 
				{
					int r = rand.Next(max);
					while(TmpWordRand.IndexOf(r) != -1)
					{
						r = rand.Next(max);
					}
					TmpWordRand.Add (r);
				}

				foreach (int r in TmpWordRand) 
				{
					TmpWordInfo info = new TmpWordInfo ();
					info.WordId = TmpWordSort [r];
					// An id present in both source lists is queued twice but gets a single
					// TmpWordInfo.
					if (GetWordInfo (info.WordId) == null) 
					{
						TmpWordList.Add (info);
					}

					WordQueue.Add(TmpWordSort [r]);
				}

			} 
			else 
			{
				System.Random rand = new System.Random ();
				List<int> TmpWordRand = new List<int> ();
				int max = CurrentLesson.WordList.Count;
				for (int i = 0; i < max; i++) 
				{
					int r = rand.Next(max);
					while(TmpWordRand.IndexOf(r) != -1)
					{
						r = rand.Next(max);
					}
					TmpWordRand.Add (r);
				}

				foreach (int r in TmpWordRand) 
				{
					TmpWordInfo info = new TmpWordInfo ();
					info.WordId = CurrentLesson.WordList [r].WordId;
					if (GetWordInfo (info.WordId) == null) 
					{
						TmpWordList.Add (info);
					}

					WordQueue.Add(CurrentLesson.WordList [r].WordId);
				}
			}
		} 
		else 
		{
			// Rebuilds from the saved list. Its trailing comma yields an empty last entry, which
			// is skipped below, and a non-numeric entry makes int.Parse throw. Zero ids and words
			// the lesson reports complete are dropped.
			string[] w = CurrentLesson.WordQueue.Split (',');
			foreach (string s in w) 
			{
				if (s == string.Empty)
					continue;

				int idx = int.Parse (s);
				if (idx == 0)
					continue;

				if (!CurrentLesson.IsWordComplete (idx)) 
				{
					TmpWordInfo info = new TmpWordInfo ();
					info.WordId = idx;
					if (GetWordInfo (info.WordId) == null) 
					{
						TmpWordList.Add (info);
					} 

					WordQueue.Add (idx);
				}
			}
		}

		return 0;
	}

	public static List<int> GetQueue()
	{
		return WordQueue;
	}

	public static int GetNextWord()
	{
		// Returns the head without removing it, discarding leading zero ids; 0 means the queue is
		// empty.
		while(WordQueue.Count != 0)
		{
			int w = _GetNextWord ();

			if(w != 0)
			{
				return w;
			}
			WordQueue.RemoveAt (0);
		}

		return 0;
	}

	public static int _GetNextWord()
	{
		return WordQueue [0];
	}
		
	/// <summary>
	/// Counts every copy of wordId in the queue, the head included.
	/// </summary>
	public static int WordNumAfter(int wordId)
	{
		int num = 0;

		for (int i = 0; i < WordQueue.Count; i++) 
		{
			if (WordQueue [i] == wordId) 
			{
				num++;
			}
		}

		return num;
	}

	public static TmpWordInfo GetWordInfo(int wordId)
	{
		for (int i = 0; i < TmpWordList.Count; i++) 
		{
			if (TmpWordList [i].WordId == wordId) 
			{
				return TmpWordList [i]; 
			}
		}

		return null;
	}

	/// <summary>
	/// Expects inputwordid to be the current head, since the head is removed at the end whatever id
	/// is passed. Returns -1 when the queue is empty, else 0.
	/// </summary>
	public static int SetResult( int inputwordid, bool wordRight )
	{
		if (WordQueue.Count == 0) 
		{
			return -1;
		}

		if (wordRight) 
		{
			foreach (AppData.LessonInfo.TinyWordInfo w in CurrentLesson.WordList) 
			{
				if (w.WordId == inputwordid) 
				{
					w.RightTimes++;
					CurrentLesson.WordQueue = GetWordQueue();
				}
			}
		} 
		else 
		{
			foreach (AppData.LessonInfo.TinyWordInfo w in CurrentLesson.WordList) 
			{
				if (w.WordId == inputwordid) 
				{
					w.WrongTimes++;

					WordSort.TmpWordInfo info = GetWordInfo (inputwordid);
					info.TmpWrongTimes++;
					// Next(2, 5) yields 2, 3 or 4; inserting at index 2 or more keeps the copy
					// from becoming the next head once the answered head is removed.
					int r = rand.Next (2, 5);
					// On a word's first miss this session, when the head is its only copy it is
					// both inserted and appended, so it comes back twice: with queue [7,3,9,4,5],
					// a miss on 7 with r = 2 gives [7,3,7,9,4,5,7], then [3,7,9,4,5,7] after the
					// head is removed.
					if (info.TmpWrongTimes == 1) 
					{
						if (WordNumAfter (w.WordId) == 1) 
						{
							InsertTheWord (inputwordid, r);
							WordQueue.Add (inputwordid);
						} 
						else 
						{
							InsertTheWord (inputwordid, r);
						}
					} 
					else 
					{
						InsertTheWord (inputwordid, r);
					}

					// A word missed for the first time overall is added once to
					// DifficultVocabulary, which InitWord uses as a source for sortType 1 queues.
					if (w.WrongTimes == 1) 
					{
						int hastheword = 0;
						foreach (int wid in CurrentLesson.DifficultVocabulary) 
						{
							if (wid == inputwordid) 
							{
								hastheword = 1;
							}
						}

						if (hastheword == 0) 
						{
							CurrentLesson.DifficultVocabulary.Add (inputwordid);
						}
					}

					CurrentLesson.WordQueue = GetWordQueue ();
				}

			}
		}

		WordQueue.RemoveAt (0);
		CurrentLesson.WordQueue = GetWordQueue ();

		return 0;
	}

	static int InsertTheWord( int wordId, int pos)
	{
		// Positions past the end append instead, so a short queue still takes the word back.
		if (pos >= WordQueue.Count) 
		{
			WordQueue.Add (wordId);
		} 
		else 
		{
			WordQueue.Insert (pos, wordId);
		}

		return 0;
	}

	public static string GetWordQueue()
	{
		// Produces "a,b,c," with a trailing comma, the format InitWord parses back; an empty queue
		// gives an empty string.
		string q = string.Empty;

		foreach (int w in WordQueue) 
		{
			q = q + w + ",";
		}

		return q;
	}

	public static bool IsWordRemember(int wordId)
	{
		for (int i = 0; i < WordQueue.Count; i++) 
		{
			if (WordQueue [i] == wordId) 
			{
				return false;
			}
		}

		return true;
	}
}
