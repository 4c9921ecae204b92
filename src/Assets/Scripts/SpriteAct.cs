/*
 * Holds a fixed table of lines that each assistant can say, plus a queue of pending events, and
 * turns each queued event into an animation name and the text to show. GenScriptList fills the
 * static ScriptList, where entries are keyed by assistant name together with script name, and
 * SetScript can later replace the text of one entry. AddEvent appends a script name to the static
 * EventList. GetAct takes the oldest event, looks it up under the current user's assistant,
 * removes it and returns a SpriteEvent. Both lists are static and shared by every caller, so
 * GenScriptList has to run before any lookup can find an entry.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Every member is static and no instance state is used, so the class acts as one shared store
/// reached through its static methods.
/// </summary>
public class SpriteAct
{
	/// <summary>
	/// Color codes stored with each queued event. AddEvent uses COLOR_BLACK, value 1, when the
	/// caller passes no color.
	/// </summary>
	public const int COLOR_BLACK = 1;
	public const int COLOR_RED = 2;
	/// <summary>
	/// Pending events in arrival order. AddEvent appends at the end and GetAct reads and removes
	/// index 0, so the list works as a first-in, first-out queue. In this class, entries leave it
	/// only through GetAct, one per call.
	/// </summary>
	private static List<ScriptEvent> EventList = new List<ScriptEvent>();
	/// <summary>
	/// Every line that each assistant can say. Entries are found by the pair AssistantName and
	/// ScriptName, because the same ScriptName, such as Break1, repeats once per assistant. The
	/// list starts empty and only GenScriptList adds to it. A second call appends the whole table
	/// again rather than replacing it.
	/// </summary>
	private static List<Script> ScriptList = new List<Script>();
	
	/// <summary>
	/// One row of the table. Its fields start as empty strings, so an entry holds null only if null
	/// is assigned to it explicitly.
	/// </summary>
	private class Script
	{
		/// <summary>
		/// Matched exactly against Global.User.Assistant in GetAct and against tmpAssistant in
		/// SetScript.
		/// </summary>
		public string AssistantName = string.Empty;
		/// <summary>
		/// Animation or pose name handed back to the caller with the text. GetAct copies it
		/// unchanged into SpriteEvent.ActionName.
		/// </summary>
		public string ActionName = string.Empty;
		/// <summary>
		/// Text shown to the user. It may contain the %nickname% and %title% tokens. Nothing in
		/// this class replaces them, so GetAct returns them exactly as stored.
		/// </summary>
		public string Words = string.Empty;
		/// <summary>
		/// Event key compared with the names queued through AddEvent. The string comparison is
		/// ordinal and case-sensitive, so AddEvent("break1") matches no Break1 entry.
		/// </summary>
		public string ScriptName = string.Empty;
	}
	
	/// <summary>
	/// A queued request: which script to play and the color it was queued with. Unlike Script, its
	/// string field is null until it is assigned.
	/// </summary>
	private class ScriptEvent
	{
		/// <summary>
		/// Looked up in ScriptList together with the current assistant's name when GetAct consumes
		/// this event.
		/// </summary>
		public string ScriptName;
		/// <summary>
		/// Copied as given from AddEvent. Any int is accepted, not only COLOR_BLACK or COLOR_RED.
		/// </summary>
		public int WordColor;
		
	}
	
	/// <summary>
	/// Result of GetAct. When no table entry matches, both fields are empty strings rather than
	/// null. Callers can read them without a null check, but should treat an empty ActionName as
	/// "nothing found".
	/// </summary>
	public class SpriteEvent
	{
		/// <summary>
		/// Copied from the matching Script entry, or left empty when no entry matches.
		/// </summary>
		public string ActionName;
		/// <summary>
		/// Copied from the matching Script entry, with any %nickname% or %title% tokens still in
		/// place.
		/// </summary>
		public string Words;
	}
	
	/// <summary>
	/// Builds the table by appending one Script for each assistant and event, grouped by assistant.
	/// Not every assistant has every script name. Bobo has Tired3 and TiredShort3, Fuzi has only
	/// Tired3, and Wanzi and Lily have neither, so those events give empty results for those
	/// assistants. Each call appends the full set again, so calling it twice doubles every row.
	/// </summary>
	public static void GenScriptList()
	{	
		// One variable is reused for the whole table, but each block assigns a new instance before
		// filling it in, so entries already in the list keep their own values.
		Script script;
		// The new object before each block is required. Reusing a single instance would leave
		// every list slot pointing to one object that holds only the last values written.
		script = new Script( );
		script.AssistantName =  "AssistantWanzi" ;
		script.ActionName =  "notice" ;
		script.Words =  "刚学这么一会儿就走神了？记住：记忆力首先就是注意力。";
		script.ScriptName =  "Break1" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantWanzi" ;
		script.ActionName =  "sad" ;
		script.Words =  "气死人了！%nickname%同学你可听好了，再不专心学习我可要真生气啦！";
		script.ScriptName =  "Break2" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantWanzi" ;
		script.ActionName =  "excite" ;
		script.Words =  "%nickname%同学请站起来！告诉我今天你为什么一而再，再而三地不~~专~~心？！";
		script.ScriptName =  "Break3" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantWanzi" ;
		script.ActionName =  "pity" ;
		script.Words =  "%nickname%你怎么了？你不会是得了拖延症了吧? 很多现代人都有这个毛病啊~~";
		script.ScriptName =  "Tired1" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantWanzi" ;
		script.ActionName =  "pity" ;
		script.Words =  "%nickname%你是不是瞌睡了？与其慢吞吞地磨蹭，不如出去锻炼一下，让大脑吸吸氧气。";
		script.ScriptName =  "Tired2" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantWanzi" ;
		script.ActionName =  "excite" ;
		script.Words =  "%nickname%哈哈，你不认识的单词也太多了吧？跟隔壁那个叫明明的5岁小朋友一样了。";
		script.ScriptName =  "TiredShort1" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantWanzi" ;
		script.ActionName =  "say" ;
		script.Words =  "嗯，遥想当年，我背这些单词的时候，正确率可比你高多了！";
		script.ScriptName =  "TiredShort2" ;
		ScriptList.Add( script );
		
	
		
		script = new Script( );
		script.AssistantName =  "AssistantWanzi" ;
		script.ActionName =  "happy" ;
		script.Words =  "嗯，休息时间到！小朋友们跟我来，一起做—运—动！";
		script.ScriptName =  "StudyHard30" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantWanzi" ;
		script.ActionName =  "pity" ;
		script.Words =  "嗯，今天都学了1个小时了，你不会真的想当词霸吧？";
		script.ScriptName =  "StudyHard60" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantWanzi" ;
		script.ActionName =  "pity" ;
		script.Words =  "今天已经学了2个小时！快来围观%nickname%啊！大神级的学习积极份子！";
		script.ScriptName =  "StudyHard120" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantWanzi" ;
		script.ActionName =  "pity" ;
		script.Words =  "就到这里，就到这里吧。你今天不认识的单词够你消化一阵子了！";
		script.ScriptName =  "StudyHard500" ;
		ScriptList.Add( script );
		
		// The NoShortKey text is the same for all four assistants. Only the ActionName differs
		// (notice, excite, happy, notice), so the same advice plays with a different animation.
		script = new Script( );
		script.AssistantName =  "AssistantWanzi" ;
		script.ActionName =  "notice" ;
		script.Words =  "用快捷键一只手就可以操作，认识/不认识（正确/错误）用←和→键，“不会拼”用↓键，“记住了”用空格键，反复听发音用空格键。";
		script.ScriptName =  "NoShortKey" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantWanzi" ;
		script.ActionName =  "sad" ;
		script.Words =  "根据遗忘曲线，背单词中间最好不要停。你已经中断了一天以上，快去网站排行榜看看自己的名次下降了多少？";
		script.ScriptName =  "NoUse" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantWanzi" ;
		script.ActionName =  "praise" ;
		script.Words =  "呵呵，学新课程啦？赞一个！记住学完了以后关注一下自己的成绩单和网站排行榜！";
		script.ScriptName =  "FirstWhite" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantWanzi" ;
		script.ActionName =  "excite" ;
		script.Words =  "又学了一课！厉害呀。学完了可以去网站上的“易记百科”逛逛，那里有各门功课的快速记忆方法。";
		script.ScriptName =  "SecondWhite" ;
		ScriptList.Add( script );

		script = new Script( );
		script.AssistantName =  "AssistantWanzi" ;
		script.ActionName =  "praise" ;
		script.Words =  "经过了隔夜遗忘之后，你还记得单词的百分之多少？快来测试一下吧。";
		script.ScriptName =  "FirstYellow" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantWanzi" ;
		script.ActionName =  "happy" ;
		script.Words =  "黄盒子对应LRRP人类认知记忆模型中的“记”，就是对白盒子中已经学过的单词的再认。";
		script.ScriptName =  "SecondYellow" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantWanzi" ;
		script.ActionName =  "praise" ;
		script.Words =  "考验记忆力的时候到了！经过了隔夜遗忘之后，看看你还记得多少？";
		script.ScriptName =  "FirstGreen" ;
		ScriptList.Add( script );

		script = new Script( );
		script.AssistantName =  "AssistantWanzi" ;
		script.ActionName =  "happy" ;
		script.Words =  "在认知学领域，会默写单词那才叫回忆，又叫再忆。按空格键可以反复听发音。记得用←→键和↓键做快捷键。";
		script.ScriptName =  "SecondGreen" ;
		ScriptList.Add( script );

		script = new Script( );
		script.AssistantName =  "AssistantWanzi" ;
		script.ActionName =  "praise" ;
		script.Words =  "超级战士准备战斗吧！注意语法和时态，按空格可以重听句子。";
		script.ScriptName =  "FirstBlue" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantWanzi" ;
		script.ActionName =  "happy" ;
		script.Words =  "哇塞！一天之内蓝盒子也能学第二课，%nickname%了不得啊你！";
		script.ScriptName =  "SecondBlue" ;
		ScriptList.Add( script );

		script = new Script( );
		script.AssistantName =  "AssistantWanzi" ;
		script.ActionName =  "praise" ;
		script.Words =  "助记法，多又多，但你只能选一个！";
		script.ScriptName =  "FirstMem" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantWanzi" ;
		script.ActionName =  "pity" ;
		script.Words =  "瞧瞧人家写得多好，你怎么就不能写几个牛叉点的助记法？";
		script.ScriptName =  "FirstNetMem" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantWanzi" ;
		script.ActionName =  "happy" ;
		script.Words =  "( ⊙o⊙ )哇你编了个属于自己的助记法，好厉害！";
		script.ScriptName =  "FirstUserMem" ;
		ScriptList.Add( script );	

		script = new Script( );
		script.AssistantName =  "AssistantWanzi" ;
		script.ActionName =  "excite" ;
		script.Words =  "%nickname%不错嘛，这么快就升了一小级。";
		script.ScriptName =  "LevelUp" ;
		ScriptList.Add( script );

		script = new Script( );
		script.AssistantName =  "AssistantWanzi" ;
		script.ActionName =  "happy" ;
		script.Words =  "恭喜%nickname%同学晋升到%title%，快让我看看你眼里有没有激动的泪光？";
		script.ScriptName =  "TitleUp" ;
		ScriptList.Add( script );



		script = new Script( );
		script.AssistantName = "AssistantWanzi";
		script.ActionName = "praise";
		script.Words = "祝贺你学完了本课程，但这不等于就掌握了这些单词。明天/隔夜之后，大脑将进行适度遗忘，所以记得明天一定来复习！";
		script.ScriptName = "WhiteLessonComplete";
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName = "AssistantWanzi";
		script.ActionName = "say";
		script.Words = "怎么样，经过隔夜遗忘之后，你还能记住多少？这之间的差异，就是短时记忆和长时记忆的区别。";
		script.ScriptName = "YellowLessonComplete";
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName = "AssistantWanzi";
		script.ActionName = "say";
		script.Words = "能够在白盒子和黄盒子正确认出来，却不见得能在绿盒子里拼写出来，这就是再认与再忆之间的区别。";
		script.ScriptName = "GreenLessonComplete";
		ScriptList.Add( script );	
		
		script = new Script( );
		script.AssistantName = "AssistantWanzi";
		script.ActionName = "say";
		script.Words = "多听几遍句子发音，会有助于培养听力、语感和语法。";
		script.ScriptName = "BlueLessonComplete";
		ScriptList.Add( script );	
		
		script = new Script( );
		script.AssistantName = "AssistantWanzi";
		script.ActionName = "cute";
		script.Words = "嗯，%nickname%同学你好！从今天起，请叫我小丸子老师，见到我要礼貌地打招呼，一切行动要听我指挥。";
		script.ScriptName = "FirstChangeAssistant";
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName = "AssistantWanzi";
		script.ActionName = "happy";
		script.Words = "欢迎！欢迎！";
		script.ScriptName = "Welcome";
		ScriptList.Add( script );


		// Entries for AssistantBobo start here. Their script names repeat those above, so during
		// lookup only AssistantName tells the two sets apart.
		script = new Script( );
		script.AssistantName =  "AssistantBobo" ;
		script.ActionName =  "notice" ;
		script.Words =  "中断了？让我们继续学习吧！";
		script.ScriptName =  "Break1" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantBobo" ;
		script.ActionName =  "notice" ;
		script.Words =  "专注一些，你肯定行！";
		script.ScriptName =  "Break2" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantBobo" ;
		script.ActionName =  "notice" ;
		script.Words =  "又中断了？坚持下去，你肯定会有回报的。";
		script.ScriptName =  "Break3" ;
		ScriptList.Add( script );

		script = new Script( );
		script.AssistantName =  "AssistantBobo" ;
		script.ActionName =  "encourage" ;
		script.Words =  "%nickname%，让我们加快学习速度！";
		script.ScriptName =  "Tired1" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantBobo" ;
		script.ActionName =  "encourage" ;
		script.Words =  "%nickname%，你好像不在状态啊？";
		script.ScriptName =  "Tired2" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantBobo" ;
		script.ActionName =  "encourage" ;
		script.Words =  "%nickname%你可以试着采用更多的记忆方法。";
		script.ScriptName =  "Tired3" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantBobo" ;
		script.ActionName =  "say" ;
		script.Words =  "你不认识的单词太多了，换一下助记法试试！";
		script.ScriptName =  "TiredShort1" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantBobo" ;
		script.ActionName =  "say" ;
		script.Words =  "听我的，对不会的单词，自己写一个助记法。";
		script.ScriptName =  "TiredShort2" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantBobo" ;
		script.ActionName =  "say" ;
		script.Words =  "别灰心！看看网友写的助记法，也许对你有用！";
		script.ScriptName =  "TiredShort3" ;
		ScriptList.Add( script );
		
	
		
		script = new Script( );
		script.AssistantName =  "AssistantBobo" ;
		script.ActionName =  "praise" ;
		script.Words =  "棒！今天的有效学习时间达到了30分钟。";
		script.ScriptName =  "StudyHard30" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantBobo" ;
		script.ActionName =  "praise" ;
		script.Words =  "嗯，都学了1个小时了，该歇歇啦";
		script.ScriptName =  "StudyHard60" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantBobo" ;
		script.ActionName =  "praise" ;
		script.Words =  "呵呵，你太厉害了，都学了2个小时了，你的刻苦精神，值得全国人民向你学习！";
		script.ScriptName =  "StudyHard120" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantBobo" ;
		script.ActionName =  "sad" ;
		script.Words =  "一天之内学习过多的词汇，效率会降低的。现在，你可以歇歇啦，贵在坚持！";
		script.ScriptName =  "StudyHard500" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantBobo" ;
		script.ActionName =  "excite" ;
		script.Words =  "用快捷键一只手就可以操作，认识/不认识（正确/错误）用←和→键，“不会拼”用↓键，“记住了”用空格键，反复听发音用空格键。";
		script.ScriptName =  "NoShortKey" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantBobo" ;
		script.ActionName =  "sad" ;
		script.Words =  "你没有连续学习，中断了一天以上，没有“天天向上”哟！去Belvoto网站看看排行榜，自己的名次下降了多少？";
		script.ScriptName =  "NoUse" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantBobo" ;
		script.ActionName =  "encourage" ;
		script.Words =  "学习新课程啦？加油！关注一下自己的成绩单和网站排行榜，看看自己有没有进步？";
		script.ScriptName =  "FirstWhite" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantBobo" ;
		script.ActionName =  "praise" ;
		script.Words =  "呦嗬？又学了一个新课！学完了可以去网站上的“易记百科”逛逛，那里有各门功课的快速记忆方法。";
		script.ScriptName =  "SecondWhite" ;
		ScriptList.Add( script );

		script = new Script( );
		script.AssistantName =  "AssistantBobo" ;
		script.ActionName =  "encourage" ;
		script.Words =  "经过了隔夜遗忘之后，你还记得单词的百分之多少？快来测试一下吧。";
		script.ScriptName =  "FirstYellow" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantBobo" ;
		script.ActionName =  "praise" ;
		script.Words =  "黄盒子对应LRRP人类认知记忆模型中的“记”，就是对白盒子中已经学过的单词的再认。";
		script.ScriptName =  "SecondYellow" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantBobo" ;
		script.ActionName =  "encourage" ;
		script.Words =  "没听清发音？按空格键可以反复收听。用←→键和↓键做快捷键。";
		script.ScriptName =  "FirstGreen" ;
		ScriptList.Add( script );

		script = new Script( );
		script.AssistantName =  "AssistantBobo" ;
		script.ActionName =  "praise" ;
		script.Words =  "在认知学领域，会默写单词那才叫回忆，又叫再忆！";
		script.ScriptName =  "SecondGreen" ;
		ScriptList.Add( script );

		script = new Script( );
		script.AssistantName =  "AssistantBobo" ;
		script.ActionName =  "encourage" ;
		script.Words =  "蓝盒子对应人类认知记忆模型中的“习”,注意语法和时态，按空格可以重听句子。";
		script.ScriptName =  "FirstBlue" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantBobo" ;
		script.ActionName =  "praise" ;
		script.Words =  "嗯，蓝盒子是所有盒子里最难的，你能一天学2节蓝盒子的课程，%nickname%你真的很棒。";
		script.ScriptName =  "SecondBlue" ;
		ScriptList.Add( script );

		script = new Script( );
		script.AssistantName =  "AssistantBobo" ;
		script.ActionName =  "notice" ;
		script.Words =  "每个单词都有不同的助记法，也许有一种是适合你的。";
		script.ScriptName =  "FirstMem" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantBobo" ;
		script.ActionName =  "notice" ;
		script.Words =  "网友的助记法真高明啊！";
		script.ScriptName =  "FirstNetMem" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantBobo" ;
		script.ActionName =  "notice" ;
		script.Words =  "自编的助记法？很好很强大！";
		script.ScriptName =  "FirstUserMem" ;
		ScriptList.Add( script );	

		script = new Script( );
		script.AssistantName =  "AssistantBobo" ;
		script.ActionName =  "excite" ;
		script.Words =  "晋级了，再接再厉！";
		script.ScriptName =  "LevelUp" ;
		ScriptList.Add( script );

		script = new Script( );
		script.AssistantName =  "AssistantBobo" ;
		script.ActionName =  "dance" ;
		script.Words =  "%nickname%同学！恭喜你晋升到%title%了，这是了不起的进步。";
		script.ScriptName =  "TitleUp" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantBobo" ;
		script.ActionName =  "encourage" ;
		script.Words =  "祝贺你学完了本课程，但这不等于就掌握了这些单词。明天/隔夜之后，大脑将进行适度遗忘，所以记得明天一定来复习！";
		script.ScriptName =  "WhiteLessonComplete" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantBobo" ;
		script.ActionName =  "encourage" ;
		script.Words =  "怎么样，经过隔夜遗忘之后，你还能记住多少？这之间的差异，就是短时记忆和长时记忆的区别。";
		script.ScriptName =  "YellowLessonComplete" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantBobo" ;
		script.ActionName =  "excite" ;
		script.Words =  "能够在白盒子和黄盒子正确认出来，却不见得能在绿盒子里拼写出来，这就是再认与再忆之间的区别。";
		script.ScriptName =  "GreenLessonComplete" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantBobo" ;
		script.ActionName =  "excite" ;
		script.Words =  "多听几遍句子发音，会有助于培养听力、语感和语法。";
		script.ScriptName =  "BlueLessonComplete" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantBobo" ;
		script.ActionName =  "dance" ;
		script.Words =  "嗯，%nickname%同学你好，很高兴认识你，你可以叫我Bobo老师。让我们一起努力吧。";
		script.ScriptName =  "FirstChangeAssistant" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantBobo" ;
		script.ActionName =  "dance" ;
		script.Words =  "欢迎！欢迎！";
		script.ScriptName =  "Welcome" ;
		ScriptList.Add( script );
		
		
		// Entries for AssistantFuzi. StudyHard120 and StudyHard500 below share the same text but
		// use different ActionName values (faint and pity), so the animation changes while the
		// words do not.
		script = new Script( );
		script.AssistantName =  "AssistantFuzi" ;
		script.ActionName =  "notice" ;
		script.Words =  "古人比我们看得远，不是比我们聪明，而是比我们专注。%nickname%，要专注哦！";
		script.ScriptName =  "Break1" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantFuzi" ;
		script.ActionName =  "notice" ;
		script.Words =  "子曰：“士不可以不弘毅”，%nickname%，要专注！";
		script.ScriptName =  "Break2" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantFuzi" ;
		script.ActionName =  "beat" ;
		script.Words =  "（挥鞭~呯）%nickname%，今天你都是第三次分心了，是不是屁股痒痒了？！";
		script.ScriptName =  "Break3" ;
		ScriptList.Add( script );

		script = new Script( );
		script.AssistantName =  "AssistantFuzi" ;
		script.ActionName =  "notice" ;
		script.Words =  "子曰：“逝者如斯夫”，%nickname%加快速度！";
		script.ScriptName =  "Tired1" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantFuzi" ;
		script.ActionName =  "faint" ;
		script.Words =  "%nickname%，你在磨磨蹭蹭干什么呢？老夫平生最恨人做事三心二意！";
		script.ScriptName =  "Tired2" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantFuzi" ;
		script.ActionName =  "faint" ;
		script.Words =  "看来今天你不在状态啊！莫等闲，白了少年头，空悲切！";
		script.ScriptName =  "Tired3" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantFuzi" ;
		script.ActionName =  "notice" ;
		script.Words =  "在走投无路之时，换一换助记法也许就行！";
		script.ScriptName =  "TiredShort1" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantFuzi" ;
		script.ActionName =  "pity" ;
		script.Words =  "鸟倦飞而知返，人倦不必再学，%nickname%休息一下吧！";
		script.ScriptName =  "TiredShort2" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantFuzi" ;
		script.ActionName =  "notice" ;
		script.Words =  "果然有“头悬梁锥刺股”的精神啊，今日学习时间超过30分钟，老夫钦佩不已！";
		script.ScriptName =  "StudyHard30" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantFuzi" ;
		script.ActionName =  "pity" ;
		script.Words =  "众鸟高飞尽，白云独去闲，相看两不厌~~呵呵，唯有%nickname%你啊！ 转眼间都学了1个小时了。";
		script.ScriptName =  "StudyHard60" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantFuzi" ;
		script.ActionName =  "faint" ;
		script.Words =  "书犹药也，善读之可以医愚。但过犹不及，背单词跟用药一样，每天有每天的剂量上限。";
		script.ScriptName =  "StudyHard120" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantFuzi" ;
		script.ActionName =  "pity" ;
		script.Words =  "书犹药也，善读之可以医愚。但过犹不及，背单词跟用药一样，每天有每天的剂量上限。";
		script.ScriptName =  "StudyHard500" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantFuzi" ;
		script.ActionName =  "happy" ;
		script.Words =  "用快捷键一只手就可以操作，认识/不认识（正确/错误）用←和→键，“不会拼”用↓键，“记住了”用空格键，反复听发音用空格键。";
		script.ScriptName =  "NoShortKey" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantFuzi" ;
		script.ActionName =  "angry" ;
		script.Words =  "苟有恒，何必三更眠五更起；最无益，莫过一日曝十日寒。你中断了学习一天以上，去网站的排行榜看看自己的名次下降了多少？！";
		script.ScriptName =  "NoUse" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantFuzi" ;
		script.ActionName =  "say" ;
		script.Words =  "学习新课程，真好！日清日结，日毕日高。这个不是哪位大人说的，这个是海尔的张瑞敏说的。";
		script.ScriptName =  "FirstWhite" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantFuzi" ;
		script.ActionName =  "praise" ;
		script.Words =  "朱熹朱大人曾曰过：“读书有三到，谓心到，眼到，口到。”读书读书，必须大声读出声来。据说这与工作记忆中的语音回路有关，也与嘴巴舌头的肌肉记忆有关。";
		script.ScriptName =  "SecondWhite" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantFuzi" ;
		script.ActionName =  "say" ;
		script.Words =  "经过隔夜遗忘之后，你还记得多少？黄盒子就是对白盒子中已经学过单词的再认。";
		script.ScriptName =  "FirstYellow" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantFuzi" ;
		script.ActionName =  "happy" ;
		script.Words =  "“旧书不厌百回读，熟读精思子自知。”东坡先生此言之意为：短时记忆是通过复述来变成长时记忆的。";
		script.ScriptName =  "SecondYellow" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantFuzi" ;
		script.ActionName =  "say" ;
		script.Words =  "没听清发音？按空格键可以反复收听。用←→键和↓键做快捷键。";
		script.ScriptName =  "FirstGreen" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantFuzi" ;
		script.ActionName =  "praise" ;
		script.Words =  "古人云:“数诵以贯之,思索以通之。”背诵能帮助思考,思考需借助背诵。";
		script.ScriptName =  "SecondGreen" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantFuzi" ;
		script.ActionName =  "say" ;
		script.Words =  "蓝盒子对应人类认知记忆模型中的“习”,注意语法和时态，按空格可以重听句子。";
		script.ScriptName =  "FirstBlue" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantFuzi" ;
		script.ActionName =  "praise" ;
		script.Words =  "“习”过的东西，还真不容易忘掉，对吧？注意语法和时态，按空格可以重听句子。";
		script.ScriptName =  "SecondBlue" ;
		ScriptList.Add( script );

		script = new Script( );
		script.AssistantName =  "AssistantFuzi" ;
		script.ActionName =  "say" ;
		script.Words =  "知之者不如好之者,好之者不如乐之者。%nickname%试试你喜欢的助记方法吧。";
		script.ScriptName =  "FirstMem" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantFuzi" ;
		script.ActionName =  "say" ;
		script.Words =  "子曰：“三人行必有我师焉。”，%nickname%看看人家怎么记这个单词的！";
		script.ScriptName =  "FirstNetMem" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantFuzi" ;
		script.ActionName =  "happy" ;
		script.Words =  "阳明先生曰：知是行之始，行是知之成。会编属于自己的助记法，才是真功夫。";
		script.ScriptName =  "FirstUserMem" ;
		ScriptList.Add( script );	

		script = new Script( );
		script.AssistantName =  "AssistantFuzi" ;
		script.ActionName =  "praise" ;
		script.Words =  "噫~~~%nickname%，你这么快就升级了？这速度，比起老夫当年差远啦！";
		script.ScriptName =  "LevelUp" ;
		ScriptList.Add( script );

		script = new Script( );
		script.AssistantName =  "AssistantFuzi" ;
		script.ActionName =  "happy" ;
		script.Words =  "%nickname%，大喜啊！你晋升到%title%段位啦，老夫甚慰！";
		script.ScriptName =  "TitleUp" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantFuzi" ;
		script.ActionName =  "pity" ;
		script.Words =  "恭贺你学完了本课程，但这不等于就掌握了这些单词。明天/隔夜之后，大脑将进行适度遗忘，所以记得明天一定来复习！";
		script.ScriptName =  "WhiteLessonComplete" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantFuzi" ;
		script.ActionName =  "pity" ;
		script.Words =  "怎么样，经过隔夜遗忘之后，你还能记住多少？这之间的差异，就是短时记忆和长时记忆的区别。";
		script.ScriptName =  "YellowLessonComplete" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantFuzi" ;
		script.ActionName =  "pity" ;
		script.Words =  "绿盒子有点难了吧？这就是再认与再忆之间的差别。为了培养知难而进的精神，去！把《弟子规》拿来抄写一遍。";
		script.ScriptName =  "GreenLessonComplete" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantFuzi" ;
		script.ActionName =  "pity" ;
		script.Words =  "都学完啦？多听几遍句子发音，会有助于培养听力、语感和语法。嗯，去后山砍十捆柴回来。干不完不许吃饭！";
		script.ScriptName =  "BlueLessonComplete" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantFuzi" ;
		script.ActionName =  "notice" ;
		script.Words =  "也不知道哪个缺德的古人曰过：换人如换刀。受不了老夫的脾气，你可以试试换老师嘛。";
		script.ScriptName =  "FirstChangeAssistant" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantFuzi" ;
		script.ActionName =  "say" ;
		script.Words =  "学而时习之不亦说乎！";
		script.ScriptName =  "Welcome" ;
		ScriptList.Add( script );
		
		// Entries for AssistantLily. Like Wanzi, Lily has no Tired3 or TiredShort3 entry.
		script = new Script( );
		script.AssistantName =  "AssistantLily" ;
		script.ActionName =  "angry" ;
		script.Words =  "你在干什么？请认真一点！";
		script.ScriptName =  "Break1" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantLily" ;
		script.ActionName =  "think" ;
		script.Words =  "%nickname%同学，记忆力等于注意力，这话是有道理的。";
		script.ScriptName =  "Break2" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantLily" ;
		script.ActionName =  "angry" ;
		script.Words =  "%nickname%同学，再这样不专注学习，我会把你的名字通报全校。";
		script.ScriptName =  "Break3" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantLily" ;
		script.ActionName =  "say" ;
		script.Words =  "专注就能加快学习速度！";
		script.ScriptName =  "Tired1" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantLily" ;
		script.ActionName =  "say" ;
		script.Words =  "尝试换一种助记法，也许能加快速度！";
		script.ScriptName =  "Tired2" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantLily" ;
		script.ActionName =  "pity" ;
		script.Words =  "这么多的单词不认识？看来你对单词并不是很熟悉，这时候可以放慢速度学习，并尝试不同的助记方法。";
		script.ScriptName =  "TiredShort1" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantLily" ;
		script.ActionName =  "think" ;
		script.Words =  "这节课的生词很多是吗？你要明白：其实每个人都是这么背过来的，继续努力！";
		script.ScriptName =  "TiredShort2" ;
		ScriptList.Add( script );
		
	
		
		script = new Script( );
		script.AssistantName =  "AssistantLily" ;
		script.ActionName =  "think" ;
		script.Words =  "今天有效学习时间超过30分钟，已经可以算是用功的好学生了。";
		script.ScriptName =  "StudyHard30" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantLily" ;
		script.ActionName =  "excite" ;
		script.Words =  "今天有效学习时间超过1个小时，你已经是最用功的优秀学生之一了，真不错。";
		script.ScriptName =  "StudyHard60" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantLily" ;
		script.ActionName =  "excite" ;
		script.Words =  "今天有效学习时间超过120分钟，你已经算是神级的学生了，真的可以打住了！";
		script.ScriptName =  "StudyHard120" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantLily" ;
		script.ActionName =  "pity" ;
		script.Words =  "一口吃不下个胖子，今天不会的单词够你消化一阵子了，不建议你再往下学习了。";
		script.ScriptName =  "StudyHard500" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantLily" ;
		script.ActionName =  "notice" ;
		script.Words =  "用快捷键一只手就可以操作，认识/不认识（正确/错误）用←和→键，“不会拼”用↓键，“记住了”用空格键，反复听发音用空格键。";
		script.ScriptName =  "NoShortKey" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantLily" ;
		script.ActionName =  "sad" ;
		script.Words =  "我刚拿到系统给我的报告，你中断了学习一天以上。去Belvoto网站看看排行榜，自己的名次下降了多少？";
		script.ScriptName =  "NoUse" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantLily" ;
		script.ActionName =  "excite" ;
		script.Words =  "唔，学新课了，我是不是该祝贺一下？有空看看自己的成绩单和网站排行榜吧。";
		script.ScriptName =  "FirstWhite" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantLily" ;
		script.ActionName =  "praise" ;
		script.Words =  "嗯，又学了一课，今天表现不错！学完了可以去网站上的“易记百科”逛逛，那里有各门功课的快速记忆方法。";
		script.ScriptName =  "SecondWhite" ;
		ScriptList.Add( script );

		script = new Script( );
		script.AssistantName =  "AssistantLily" ;
		script.ActionName =  "excite" ;
		script.Words =  "经过隔夜遗忘之后，你还记得多少？黄盒子就是对白盒子中已经学过单词的再认。";
		script.ScriptName =  "FirstYellow" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantLily" ;
		script.ActionName =  "praise" ;
		script.Words =  "“黄盒子对应LRRP人类认知记忆模型中的“记”，就是对白盒子中已经学过的单词的再认。";
		script.ScriptName =  "SecondYellow" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantLily" ;
		script.ActionName =  "excite" ;
		script.Words =  "绿盒子对应LRRP人类认知记忆模型中的“忆”，真正考验记忆力的时候到了。";
		script.ScriptName =  "FirstGreen" ;
		ScriptList.Add( script );

		script = new Script( );
		script.AssistantName =  "AssistantLily" ;
		script.ActionName =  "praise" ;
		script.Words =  "在认知学领域，会默写单词那才叫回忆，又叫再忆！";
		script.ScriptName =  "SecondGreen" ;
		ScriptList.Add( script );

		script = new Script( );
		script.AssistantName =  "AssistantLily" ;
		script.ActionName =  "excite" ;
		script.Words =  "学以致用的时候到了。注意语法和时态，按空格可以重听句子。";
		script.ScriptName =  "FirstBlue" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantLily" ;
		script.ActionName =  "pity" ;
		script.Words =  "嗯，蓝盒子是所有盒子里最难的，%nickname%你能一天学2节蓝盒子的课程，不容易。";
		script.ScriptName =  "SecondBlue" ;
		ScriptList.Add( script );

		script = new Script( );
		script.AssistantName =  "AssistantLily" ;
		script.ActionName =  "think" ;
		script.Words =  "换一种助记法会帮你提升记忆的品质。";
		script.ScriptName =  "FirstMem" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantLily" ;
		script.ActionName =  "say" ;
		script.Words =  "网友里面真的藏了很多有趣的高人！";
		script.ScriptName =  "FirstNetMem" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantLily" ;
		script.ActionName =  "think" ;
		script.Words =  "自己动手，快乐不求人";
		script.ScriptName =  "FirstUserMem" ;
		ScriptList.Add( script );	

		script = new Script( );
		script.AssistantName =  "AssistantLily" ;
		script.ActionName =  "praise" ;
		script.Words =  "%nickname%同学，祝贺你晋级了。请继续努力！";
		script.ScriptName =  "LevelUp" ;
		ScriptList.Add( script );

		script = new Script( );
		script.AssistantName =  "AssistantLily" ;
		script.ActionName =  "excite" ;
		script.Words =  "%nickname%祝贺你晋升到%title%，你想要什么奖励？";
		script.ScriptName =  "TitleUp" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantLily" ;
		script.ActionName =  "think" ;
		script.Words =  "恭贺你学完了本课程，但这不等于就掌握了这些单词。明天/隔夜之后，大脑将进行适度遗忘，所以记得明天一定来复习！";
		script.ScriptName =  "WhiteLessonComplete" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantLily" ;
		script.ActionName =  "praise" ;
		script.Words =  "怎么样，经过隔夜遗忘之后，你还能记住多少？这之间的差异，就是短时记忆和长时记忆的区别。";
		script.ScriptName =  "YellowLessonComplete" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantLily" ;
		script.ActionName =  "excite" ;
		script.Words =  "能够在白盒子和黄盒子正确认出来，却不见得能在绿盒子里拼写出来，这就是再认与再忆之间的区别。";
		script.ScriptName =  "GreenLessonComplete" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantLily" ;
		script.ActionName =  "say" ;
		script.Words =  "多听几遍句子发音，会有助于培养听力、语感和语法。";
		script.ScriptName =  "BlueLessonComplete" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantLily" ;
		script.ActionName =  "notice" ;
		script.Words =  "%nickname%同学，今后我就是你的助教老师了，请端正态度，坚持每天学习，有意见建议可以到记忆论坛的“使用心得”里面去提。";
		script.ScriptName =  "FirstChangeAssistant" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantLily" ;
		script.ActionName =  "say" ;
		script.Words =  "考试季快到了，%nickname%同学加油，考完了一起看韩剧？";
		script.ScriptName =  "Welcome" ;
		ScriptList.Add( script );
		
		// One Msg entry per assistant, each starting with the text msg. Because lookups include
		// the assistant, showing new text through AddEvent("Msg") requires first calling SetScript
		// with the current user's assistant name. For example, SetScript("AssistantLily", "Msg",
		// "Hello") affects only users whose assistant is AssistantLily.
		script = new Script( );
		script.AssistantName =  "AssistantLily" ;
		script.ActionName =  "say" ;
		script.Words =  "msg";
		script.ScriptName =  "Msg" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantBobo" ;
		script.ActionName =  "say" ;
		script.Words =  "msg";
		script.ScriptName =  "Msg" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantFuzi" ;
		script.ActionName =  "say" ;
		script.Words =  "msg";
		script.ScriptName =  "Msg" ;
		ScriptList.Add( script );
		
		script = new Script( );
		script.AssistantName =  "AssistantWanzi" ;
		script.ActionName =  "say" ;
		script.Words =  "msg";
		script.ScriptName =  "Msg" ;
		ScriptList.Add( script );
	}
	
	/// <summary>
	/// Writes every table entry to the log, with ActionName, AssistantName, ScriptName and Words
	/// joined with no separator. For example, the first Wanzi entry is logged as notice, then
	/// AssistantWanzi, then Break1, then its text, run together. On an empty list only the header
	/// line is written.
	/// </summary>
	public static void GetList()
	{
		Global.Log("Test GetList");
		foreach(Script script in ScriptList)
		{
			Global.Log(script.ActionName +  script.AssistantName + script.ScriptName + script.Words);
		}
	}
	
	
	/// <summary>
	/// Replaces the text of one entry and reports the result. It returns -1 when tmpWords is blank,
	/// 0 when the text was stored, and -2 when no entry has that assistant and script name. For
	/// example, SetScript("AssistantBobo", "Welcome", "Hi") returns 0 after GenScriptList has run,
	/// but -2 before it, because the list is then empty.
	/// </summary>
	public static int SetScript(string tmpAssistant, string tmpScript,
		string tmpWords)
	{
		// Whitespace-only text counts as blank: "   " trims to empty and returns -1 without any
		// change. A null tmpWords throws NullReferenceException here, before the search starts.
		// The check uses the trimmed value, but the untrimmed tmpWords is what gets stored.
		if (tmpWords.Trim() == string.Empty)
			return -1;
		// A linear scan over the whole table. The entry's position in the list does not change,
		// only its Words field.
		foreach(Script script in ScriptList)
		{
			// Both names must match exactly. The method returns at the first match, so only one
			// entry changes. If GenScriptList ran twice, the later duplicate keeps its old text,
			// and GetAct, which takes the last match, would go on showing that old text.
			if (tmpAssistant == script.AssistantName && tmpScript == script.ScriptName)
			{
				// Existing ActionName is kept, so the new text plays with the animation already
				// set for that script.
				script.Words = tmpWords;
				return 0;
			}
		}
		// Reached when the pair is absent. This covers a wrong or mistyped assistant name, an
		// unknown script name, or a table that has not been built yet.
		return -2;
	}
	
	/// <summary>
	/// Queues a script name for GetAct. The name is not checked against the table here, so an
	/// unknown name only shows up later, when GetAct returns empty strings. wordColor defaults to
	/// COLOR_BLACK.
	/// </summary>
	public static void AddEvent( string scriptName , int wordColor = COLOR_BLACK)
	{
		// Any exception while building or appending the event is logged through Global.Error with
		// the name and color. In that case the event is dropped and the caller sees no exception.
		try {
			ScriptEvent newEvent = new ScriptEvent();
			newEvent.ScriptName = scriptName;
			newEvent.WordColor = wordColor;
			// Appending at the end keeps arrival order, which GetAct relies on by always reading
			// index 0.
			EventList.Add( newEvent );
		} catch (System.Exception ex) {
			Global.Error("AddEvent Error! name:" + scriptName + " color: " +  wordColor + " === " + ex.ToString());
		}
	}
	
	/// <summary>
	/// Takes the oldest queued event and resolves it against the current user's assistant. It
	/// returns null only when the queue is empty. Otherwise it always removes exactly one event and
	/// returns a SpriteEvent, even when no entry matched.
	/// </summary>
	public static SpriteEvent GetAct()
	{
		// Checking the count first keeps EventList[0] below from throwing on an empty list.
		// Callers must handle the null this returns.
		if (EventList.Count == 0)
			return null;
		// A new object on every call, so a result kept by a caller is not changed by later calls.
		SpriteEvent se = new SpriteEvent();
		// These empty defaults are what the caller receives when the lookup finds nothing. For
		// example, a queued Tired3 event when the user's assistant is AssistantWanzi, which has no
		// Tired3 entry, returns both fields empty and still consumes the event.
		se.ActionName = string.Empty;
		se.Words = string.Empty;
		// The loop visits every entry and does not stop at the first match. With duplicate rows,
		// the last one in list order supplies the result.
		foreach(Script script in ScriptList)
		{
			// Global.User.Assistant must hold one of the assistant names used in the table, such
			// as AssistantLily, for anything to match. Any other value, including one that differs
			// only in case, leaves both fields empty.
			if (Global.User.Assistant == script.AssistantName && EventList[0].ScriptName == script.ScriptName)
			{
				// Both fields come from the same entry, so the returned animation and text always
				// belong together.
				se.ActionName = script.ActionName;
				se.Words = script.Words;
				
			}
		}
		// Logging happens before the removal, so EventList[0] still names the event being handled.
		// An unmatched event shows up here with an empty Action and word.
		Global.Log("GetAct - script : " + EventList[0].ScriptName + ", Assistant : "  + Global.User.Assistant +  ", Action: " + se.ActionName  + ", word : " + se.Words);
		// Removing the front entry shifts the remaining events down, so the next call handles the
		// next event in the order AddEvent queued them.
		EventList.RemoveAt(0);
		// The result is returned whether or not a match was found. Only an empty queue produces
		// null.
		return se;
	}
}
