/*
 * Runs the tool end to end on small help folders to check its create and delete jobs and its usage
 * check. Anchor, SubPage and Page all share the id P1, so a create run should put block, built
 * from the SubPage's Url and the condition argument, right after the anchor on one.htm.
 */
using Xunit;

namespace ServiceHelp.Tests
{
	public class JobTests
	{
		public const string Anchor = "<a name=\"SubPageIdd P1\"></a>";
		public const string SubPage = "<SubPage Id='P1' Url='mail.htm'/>";
		public const string Page = "<Page Id='P1' Url='one.htm'/>";
		static readonly string[] levels = {"ispadmin","resadmin"};

		public static string block(string link)
		{
			return "\n<ul>\n<li style=\"x-condition:NewMail;\"\n\t\tclass=kadov-p-CBulletShort2><p class=BulletShort2 style=\"x-condition:NewMail;\"><a href=\""
				+ link + "\" target=\"_blank\">Mail Version 1.0 </a></p></li>\n</ul>";
		}

		/// <summary>
		/// Only ispadmin gets an index, yet the tests expect resadmin's page to change as well.
		/// </summary>
		static HelpFolder mailOnIspAndResadmin()
		{
			HelpFolder cp = new HelpFolder();
			cp.index("ispadmin", Page);
			foreach (string level in levels)
			{
				cp.service(level, SubPage);
				cp.page(level, "one.htm", "<p>top</p>\n" + Anchor + "\n<p>end</p>\n");
			}
			return cp;
		}

		[Fact]
		public void createInsertsOneBlockAfterTheAnchorOnEachLevel()
		{
			using HelpFolder cp = mailOnIspAndResadmin();
			Assert.Equal((0, ""), cp.run("Mail", "1.0", "{cp}", "NewMail", "C"));
			// A second create with a lowercase mode letter must neither fail nor add a second
			// block.
			Assert.Equal((0, ""), cp.run("Mail", "1.0", "{cp}", "NewMail", "c"));
			foreach (string level in levels)
			{
				string text = cp.read(level, "one.htm");
				Assert.Contains(Anchor + block("mail.htm"), text);
				// Splitting on <ul> gives 2 parts only when exactly one list is present.
				Assert.Equal(2, text.Split("<ul>").Length);
			}
		}

		[Fact]
		public void createAgainOnAPageWithTwoAnchorsKeepsEachBlockUnderItsAnchor()
		{
			using HelpFolder cp = new HelpFolder();
			cp.service("ispadmin", "<SubPage Id='P0' Url='a.htm'/>" + SubPage);
			cp.index("ispadmin", "<Page Id='P0' Url='one.htm#x'/>" + Page);
			cp.page("ispadmin", "one.htm", "<a name=\"SubPageIdd P0\"></a>\n" + Anchor);
			// Each block goes straight after its own anchor, and the newline that followed the
			// first anchor stays between the blocks.
			string once = "<a name=\"SubPageIdd P0\"></a>" + block("a.htm") + "\n" + Anchor + block("mail.htm");
			cp.run("Mail", "1.0", "{cp}", "NewMail", "C");
			Assert.Equal(once, cp.read("ispadmin", "one.htm"));
			Assert.Equal((0, ""), cp.run("Mail", "1.0", "{cp}", "NewMail", "C"));
			Assert.Equal(once, cp.read("ispadmin", "one.htm"));
		}

		[Fact]
		public void deleteRemovesTheBlockFromEveryPage()
		{
			using HelpFolder cp = mailOnIspAndResadmin();
			cp.run("Mail", "1.0", "{cp}", "NewMail", "C");
			// Delete takes no condition argument, so it is four arguments long.
			Assert.Equal((0, ""), cp.run("Mail", "1.0", "{cp}", "D"));
			foreach (string level in levels)
			{
				string text = cp.read(level, "one.htm");
				Assert.DoesNotContain("Mail Version 1.0", text);
				Assert.DoesNotContain("<ul>", text);
				Assert.StartsWith("<p>top</p>\n" + Anchor, text);
				Assert.EndsWith("<p>end</p>\n", text);
			}
		}

		/// <summary>
		/// Covers no arguments, create without a condition, delete with one, and an unknown mode
		/// letter.
		/// </summary>
		[Theory]
		[InlineData]
		[InlineData("Mail", "1.0", "{cp}", "C")]
		[InlineData("Mail", "1.0", "{cp}", "NewMail", "D")]
		[InlineData("Mail", "1.0", "{cp}", "NewMail", "X")]
		public void wrongArgumentsPrintUsageAndChangeNothing(params string[] args)
		{
			using HelpFolder cp = mailOnIspAndResadmin();
			string before = cp.read("ispadmin", "one.htm");
			Assert.Contains("Correct Use", cp.run(args).output);
			Assert.Equal(before, cp.read("ispadmin", "one.htm"));
		}
	}
}
