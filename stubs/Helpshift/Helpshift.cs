// Stand-in for the Helpshift support SDK: no support screens, it records the FAQ screen it was last asked to show.
public static class Helpshift
{
	public enum FAQScreen { None, AllFAQs, Section, SingleFAQ }

	public static FAQScreen LastScreen { get; private set; }
	// The section or FAQ publish id; null for the full FAQ list.
	public static string LastId { get; private set; }
	public static int ShowCount { get; private set; }

	public static void ShowFAQs() { Record(FAQScreen.AllFAQs, null); }
	public static void ShowFAQSection(string sectionPublishId) { Record(FAQScreen.Section, sectionPublishId); }
	public static void ShowSingleFAQ(string faqPublishId) { Record(FAQScreen.SingleFAQ, faqPublishId); }

	// Test hook: nothing shown yet.
	public static void TestReset() { LastScreen = FAQScreen.None; LastId = null; ShowCount = 0; }

	static void Record(FAQScreen screen, string id) { LastScreen = screen; LastId = id; ShowCount++; }
}
