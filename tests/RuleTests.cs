/*
 * Checks single rules of the tool on one-level help folders, each comparing one.htm after a create
 * run with what the rule expects. The helper writes a service folder, index and one page for
 * ispadmin; tests add other levels by hand.
 */
using Xunit;

namespace ServiceHelp.Tests
{
	public class RuleTests
	{
		const string Anchor = JobTests.Anchor, SubPage = JobTests.SubPage, Page = JobTests.Page;

		static HelpFolder ispadmin(string subPages, string pages, string pageText)
		{
			HelpFolder cp = new HelpFolder();
			cp.service("ispadmin", subPages);
			cp.index("ispadmin", pages);
			cp.page("ispadmin", "one.htm", pageText);
			return cp;
		}

		[Fact]
		public void nothingMoreToAddSubPageGetsNoLink()
		{
			using HelpFolder cp = ispadmin("<SubPage Id='P1' Url='../../default/NothingMoreToAdd.htm'/>", Page, Anchor);
			Assert.Equal(0, cp.run("Mail", "1.0", "{cp}", "NewMail", "C").exit);
			Assert.Equal(Anchor, cp.read("ispadmin", "one.htm"));
		}

		[Fact]
		public void anchorOfPageUrlIsDroppedToOpenTheFile()
		{
			using HelpFolder cp = ispadmin(SubPage, "<Page Id='P1' Url='one.htm#top'/>", Anchor);
			Assert.Equal(0, cp.run("Mail", "1.0", "{cp}", "NewMail", "C").exit);
			Assert.Equal(Anchor + JobTests.block("mail.htm"), cp.read("ispadmin", "one.htm"));
		}

		[Fact]
		public void subPageIdWithAnEightOrNineLosesItsLastCharacter()
		{
			using HelpFolder cp = ispadmin("<SubPage Id='P18' Url='mail.htm'/>", Page, Anchor);
			Assert.Equal(0, cp.run("Mail", "1.0", "{cp}", "NewMail", "C").exit);
			Assert.Equal(Anchor + JobTests.block("mail.htm"), cp.read("ispadmin", "one.htm"));
		}

		[Fact]
		public void levelWithoutHelpSubDataIsLeftAloneAndOtherLevelsUseTheirOwnIndex()
		{
			using HelpFolder cp = ispadmin(null, Page, Anchor);
			cp.service("useradmin", SubPage);
			cp.index("useradmin", Page);
			cp.page("useradmin", "one.htm", Anchor);
			Assert.Equal(0, cp.run("Mail", "1.0", "{cp}", "NewMail", "C").exit);
			Assert.Equal(Anchor, cp.read("ispadmin", "one.htm"));
			Assert.Equal(Anchor + JobTests.block("mail.htm"), cp.read("useradmin", "one.htm"));
		}

		[Fact]
		public void pageWithoutItsAnchorEndsTheRunWithAnError()
		{
			using HelpFolder cp = ispadmin(SubPage, Page, "<a name=\"other\"></a>");
			(int exit, string output) = cp.run("Mail", "1.0", "{cp}", "NewMail", "C");
			Assert.NotEqual(0, exit);
			// The message names the Page id from the index.
			Assert.Contains("SubPageIdd for the page IdP1 is not found", output);
		}

		[Fact]
		public void quotedArgumentsAreTrimmed()
		{
			using HelpFolder cp = ispadmin(SubPage, Page, Anchor);
			// Surrounding quotes on each argument, the folder path included, are expected to be
			// stripped.
			Assert.Equal(0, cp.run("\"Mail\"", "\"1.0\"", "\"{cp}\"", "\"NewMail\"", "C").exit);
			Assert.Equal(Anchor + JobTests.block("mail.htm"), cp.read("ispadmin", "one.htm"));
		}
	}
}
