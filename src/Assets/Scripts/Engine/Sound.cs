/*
 * Static audio helpers that put clips into an AudioSource from three places: Resources, a download
 * cache, and URLs built from the user's voice engine. LoadNetAudio, a coroutine, reads ids from
 * WordIdQueue and appends finished entries to WordAudioList. LoadWord and LoadSen then search that
 * list, so they find nothing until the download step has added the word. Most helpers log failures
 * and leave a null clip instead of throwing.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class Sound
{

    /// <summary>
    /// Cache entry for one word. SenAudioClipList holds the sentence clips in download order, index
    /// 0 first. It is shorter when the word has fewer sentences or a sentence download threw.
    /// </summary>
    public class WordAudioInfo
    {
        public string Word;
        public int WordId;
        public string WordUrl = string.Empty;
        public string Sen1Url = string.Empty;
        public string Sen2Url = string.Empty;
        public AudioClip WordAudioClip;
        public List<AudioClip> SenAudioClipList;

    }

    /// <summary>
    /// Searched linearly, so with duplicate entries the first match wins.
    /// </summary>
    public static List<WordAudioInfo> WordAudioList = new List<WordAudioInfo>();
    /// <summary>
    /// Ids waiting for LoadNetAudio. The first two entries are always skipped there.
    /// </summary>
    public static List<int> WordIdQueue = new List<int>();

    /// <summary>
    /// A null clip only warns. Exceptions, including a null source, are logged.
    /// </summary>
    public static void Play(AudioSource audio)
    {
        try
        {
            if (audio.clip != null)
                audio.Play();
            else
                Global.Warn("play clip is null");
        }
        catch (System.Exception ex)
        {
            Global.Error("Play Error" + ex);
        }
    }

    public static void LoadChar(AudioSource audio, string c)
    {
        try
        {
            string voice = string.Empty;

            // paul, kate and bridget map to themselves. emily and alice fall back to bridget, and
            // nancy to kate. Any other value leaves voice empty, which gives the path
            // "audio//char/" + c.
            if (Global.User.VoiceEngine == "paul")
                voice = "paul";
            else if (Global.User.VoiceEngine == "kate")
                voice = "kate";
            else if (Global.User.VoiceEngine == "bridget")
                voice = "bridget";
            else if (Global.User.VoiceEngine == "emily")
                voice = "bridget";
            else if (Global.User.VoiceEngine == "nancy")
                voice = "kate";
            else if (Global.User.VoiceEngine == "alice")
                voice = "bridget";
            audio.clip = Resources.Load<AudioClip>("audio/" + voice + "/char/" + c);
        }
        catch (System.Exception ex)
        {
            Global.Error("LoadChar: " + ex);
            audio.clip = null;
        }
    }

    public static void LoadLocalAudio(AudioSource audio,string resName)
    {
        try
        {            
            audio.clip =  Resources.Load<AudioClip>("audio/" + resName);
        }
        catch(System.Exception ex)
        {
            Global.Error("LoadChar: " + ex);
            audio.clip = null;
        }
    }

    /// <summary>
    /// index is 0-based. If a matching entry has too few clips, the search continues to later
    /// entries with the same id. It warns and clears the clip only when none fits.
    /// </summary>
    public static void LoadSen(AudioSource audio, int wordId,int index)
    {
        try
        {
            foreach(var item in WordAudioList)
            {
                if(item.WordId == wordId)
                {
                    if(item.SenAudioClipList.Count > index)
                    {
                        audio.clip = item.SenAudioClipList[index];
                        if(index == 0)
                            Global.Log("LoadSen: " + item.WordId + " - " + item.Word + " - "+ item.WordUrl + " sen1 - " + item.Sen1Url);
                        else if (index == 1)
                            Global.Log("LoadSen: " + item.WordId + " - " + item.Word + " - " + item.WordUrl + " sen1 - " + item.Sen2Url);
                        return;
                    }

                }
            }

            Global.Warn("LoadSen wordid - " + wordId + " senid - " + index + " cantfind");
            audio.clip = null;
        }
        catch (System.Exception ex)
        {
            Global.Error("LoadSen wordid - " + wordId + " senid - " + index + " error : " + ex);            
            audio.clip = null;
        }
        
    }

    public static void LoadWord(AudioSource audio,string word)
    {
        try
        {
            foreach (var item in WordAudioList)
            {
                // Case-insensitive. A null Word throws, which the catch below logs as an error.
                if(item.Word.ToLower() == word.ToLower())
                { 
                        audio.clip = item.WordAudioClip;
                        return;
                }
            }

            audio.clip = null;
        }
        catch (System.Exception ex)
        {
            Global.Error("LoadWord word - " + word + " error : " + ex);
            audio.clip = null;
        }
    }

    /// <summary>
    /// Must be started with StartCoroutine. Each yield waits for one download, and a word's
    /// sentences are fetched one after another.
    /// </summary>
    public static IEnumerator LoadNetAudio()
    {
        Global.Log("=================start Sound.LoadNetAudio() ");

        int count = 0;
        foreach (var wordid in WordIdQueue)
        {
            count++;
            // Queue [a, b, c] downloads only c.
            if (count == 1 || count == 2)
                continue;

            var w = AppData.GetWordById(wordid, 0);

            WordAudioInfo wi = new WordAudioInfo();
            wi.Word = w.Word;
            wi.WordId = w.WordId;
            wi.SenAudioClipList = new List<AudioClip>();

            string url = GetWordPath(wi.Word);
            WWW www = new WWW(url);
            string logstr = "word : " + url;
            yield return www;

            // Not guarded like the sentence clips, so an exception here ends the coroutine.
            wi.WordAudioClip = www.GetAudioClip();

            // One sentence is fetched for each Eng entry, up to two.
            if (w.Eng.Count > 0)
            {
                url = GetSenPath(w.WordId, 1, w.Eng[0]);
                www = new WWW(url);
                logstr += " sen1 : " + url;
                yield return www;
                try
                {
                    wi.SenAudioClipList.Add(www.GetAudioClip());
                }
                catch (System.Exception ex)
                {
                    Global.Error(ex);
                }
            }

                if (w.Eng.Count > 1)
                {
                    url = GetSenPath(w.WordId, 2, w.Eng[1]);
                    www = new WWW(url);
                    logstr += " sen2 : " + url;
                    yield return www;

                    try
                    {
                        wi.SenAudioClipList.Add(www.GetAudioClip());
                    }
                    catch (System.Exception ex)
                    {
                        Global.Error(ex);
                    }
                }

            // Added only after all its downloads finish, so readers never see a half-filled entry.
            WordAudioList.Add(wi);

        }
    }

    public static void Stop(AudioSource audio)
    {
        try
        {
            if (audio.isPlaying)
                audio.Stop();
        }
        catch (System.Exception ex)
        {
            Global.Error("Stop Error" + ex);
        }

    }

    /// <summary>
    /// emily, nancy and alice return online text-to-speech URLs with the raw word. Every other
    /// engine falls through to the voice-server path. An unknown word, or any error, gives an empty
    /// string.
    /// </summary>
    public static string GetWordPath(string word)
    {

        try
        {
            if (Global.User.VoiceEngine == "paul")
            {

            }
            else if (Global.User.VoiceEngine == "kate")
            {

            }
            else if (Global.User.VoiceEngine == "bridget")
            {

            }
            else if (Global.User.VoiceEngine == "emily")
            {
                return "http://fanyi.baidu.com/gettts?lan=uk&text=" + word + "&spd=5&source=web";
            }
            else if (Global.User.VoiceEngine == "nancy")
            {
                return "http://fanyi.baidu.com/gettts?lan=en&text=" + word + "&spd=5&source=web";
            }
            else if (Global.User.VoiceEngine == "alice")
            {
                return "http://dict.youdao.com/dictvoice?audio=" + word;
            }

            word = word.ToLower();
            int wordId = 0;
            foreach (var item in AppData.WordIdList)
            {
                if (item.Word.ToLower() == word)
                {
                    wordId = item.WordId;
                    break;
                }
            }

            // An id of 0 means no case-insensitive match in AppData.WordIdList.
            if (wordId == 0)
            {
                return string.Empty;
            }


            // Folders group 100 ids, padded to three digits. For example, 1234 gives 12, then
            // "012", then .../word/012/1234.ogg. An id of 57 gives "000", and 123456 gives "1234"
            // unpadded.
            int folderid = wordId / 100;
            string folderStr = string.Empty;

            if (folderid < 10)
                folderStr = "00" + folderid;
            else if (folderid >= 10 && folderid < 100)
                folderStr = "0" + folderid;
            else
                folderStr = "" + folderid;


            return Global.VoiceServer + "ogg/" + Global.User.VoiceEngine + "/word/" + folderStr + "/" + wordId + ".ogg";

        }
        catch (System.Exception ex)
        {
            Global.Error("GetCharacterPath: " + ex);
        }

        return string.Empty;
    }

    /// <summary>
    /// Same engine branches as GetWordPath, but the sentence text is URL-escaped. On the server
    /// path, wordId 1234 with index 1 gives .../&lt;lexicon&gt;/012/1234_1.ogg.
    /// </summary>
    public static string GetSenPath(int wordId, int index, string sen, int lexiconId = 0)
    {

        try
        {
            if (Global.User.VoiceEngine == "paul")
            {

            }
            else if (Global.User.VoiceEngine == "kate")
            {

            }
            else if (Global.User.VoiceEngine == "bridget")
            {

            }
            else if (Global.User.VoiceEngine == "emily")
            {
                return "http://fanyi.baidu.com/gettts?lan=uk&text=" + WWW.EscapeURL(sen) + "&spd=5&source=web";
            }
            else if (Global.User.VoiceEngine == "nancy")
            {
                return "http://fanyi.baidu.com/gettts?lan=en&text=" + WWW.EscapeURL(sen) + "&spd=5&source=web";
            }
            else if (Global.User.VoiceEngine == "alice")
            {
                return "http://dict.youdao.com/dictvoice?audio=" + WWW.EscapeURL(sen);
            }


            int folderid = wordId / 100;
            string folderStr = string.Empty;
            if (folderid < 10)
                folderStr = "00" + folderid;
            else if (folderid >= 10 && folderid < 100)
                folderStr = "0" + folderid;
            else
                folderStr = "" + folderid;

            string lexiconFolder = string.Empty;
            // A lexiconId of 0 means the user's current lexicon. A failed lookup in LEXICON_LIST
            // is caught and gives an empty string.
            if (lexiconId == 0)
                lexiconFolder = Global.LEXICON_LIST[Global.User.CurrentLexiconId];
            else
                lexiconFolder = Global.LEXICON_LIST[lexiconId];


            return Global.VoiceServer + "ogg/" + Global.User.VoiceEngine + "/" + lexiconFolder + "/" + folderStr + "/" + wordId + "_" + index + ".ogg";

        }
        catch (System.Exception ex)
        {
            Global.Error("GetSenPath: " + ex);
        }

        return string.Empty;
    }
    /// <summary>
    /// Returns voice unchanged on an exact, case-sensitive match in Global.VoiceList, otherwise the
    /// first entry's name. An empty VoiceList makes the [0] index throw, and nothing here catches
    /// it.
    /// </summary>
    public static string LoadCorrectVoice(string voice)
    {
        foreach (var item in Global.VoiceList)
        {
            if (voice == item.VoiceName)
            {
                Global.Log("Sound GetCorrectVoice : " + item.VoiceName);
                return item.VoiceName;
            }
        }

        Global.Log("Sound GetCorrectVoice : " + Global.VoiceList[0].VoiceName);
        return Global.VoiceList[0].VoiceName;
    }

}
