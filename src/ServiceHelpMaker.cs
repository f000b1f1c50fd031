/*
 * Adds or removes a link to an installed service's help page in the shared admin help pages,
 * driven by command-line arguments. Main checks the arguments, stores the service name and version
 * in static fields, and calls prepareLinkInStaticPage for each admin module that has a Services
 * folder for this service. That method reads the service's helpSubData.xml for subpage ids and
 * urls. It looks those ids up in the module's common helpData.xml to find the pages to edit, then
 * rewrites each page with insertLinkInString or deleteLinkInString. Both edit methods build the
 * link text from the static name and version, so Main must set these before any page is edited.
 */
using System;
using System.IO;
using System.Collections;
using System.Xml;
using System.Text;

namespace ServiceHelp
{
	class ServiceHelpMaker
	{ 
		/// <summary>
		/// Defaults only; Main overwrites both in each mode that goes on to edit pages. Together
		/// they form the link text, e.g. name Mail and version 2.1 give "Mail Version 2.1".
		/// </summary>
		private static string servName = "dummyservice";
		private static string servVers = "Ver1.0";

		[STAThread]
		static void Main(string[] args)
		{
			int length = args.Length;
			bool IsCreate = false;
			if(length == 0)
				showUseCommand();
			else
			{
				// The last argument picks the mode. D deletes and needs four arguments (name,
				// version, install dir, D). C creates and needs five, with the x-condition before
				// C. Any other count or letter prints usage and returns.
				string DorC = args[args.Length-1];
				if(DorC.Trim() == "D" || DorC.Trim() == "d")
				{
					if(length != 4)
					{
						showUseCommand();
						return;
					}
					servName = stringCorrection(args[0].Trim());
					servVers = "Version "+stringCorrection(args[1].Trim());
					IsCreate = false;
				}
					else if(DorC.Trim() == "C" || DorC.Trim() == "c")
				{	
					if(length != 5)
					{
						showUseCommand();
						return;
					}
					servName = stringCorrection(args[0].Trim());
					servVers = "Version "+stringCorrection(args[1].Trim());
					IsCreate = true;
				}
				else
				{
					showUseCommand();
					return;
				}
				string helpFolder = "\\help\\";
				string helpDir = stringCorrection(args[2].Trim());
				string [] adminMods = new string[] {"ispadmin","resadmin","siteadmin","useradmin"};
				DirectoryInfo[] di = new DirectoryInfo[adminMods.Length];
				DirectoryInfo dirinfo = new DirectoryInfo(helpDir+helpFolder);
				// Each module's service folder is <install
				// dir>\help\<module>\Services\<name>\<version>; modules without that folder are
				// skipped.
				string pagePath = "\\Services\\"+stringCorrection(args[0].Trim())+"\\"+stringCorrection(args[1].Trim());
				string[] dpath = new string[adminMods.Length];
				string[] lpath = new string[adminMods.Length];
				// In delete mode args[3] is the mode letter itself; the delete path does not use
				// XCond.
				string XCond = stringCorrection(args[3].Trim());
				try
				{
					for(int i=0;i<adminMods.Length;i++)
					{
						if(Directory.Exists(dirinfo+adminMods[i]+pagePath))
						{
							di[i] = new DirectoryInfo(dirinfo+adminMods[i]+pagePath);
							dpath[i] = di[i].FullName.Replace("\\","/");
							lpath[i] = helpDir.Replace("\\","/")+"/"+adminMods[i]+"/common";
							// resadmin reads its page list from ispadmin/common rather than from a
							// common folder of its own.
							if(adminMods[i].Equals("resadmin"))
								lpath[i] = helpDir.Replace("\\","/")+"/ispadmin/common";
							prepareLinkInStaticPage(dpath[i],lpath[i],IsCreate, XCond);
						}
					}
				}
				catch
				{
					throw;
				}
			}
		}

		private static void prepareLinkInStaticPage(string dpath, string lpath,bool IsCreate, string XCond)
		{
			// A null result means the service folder has no helpSubData.xml, so this module is
			// left alone.
			Hashtable pages = relevantPageIdsForInstalledServices(dpath);
			if(pages == null)
				return;
			String[] linkIds = new string[pages.Count];
			IDictionaryEnumerator pagelist = pages.GetEnumerator();
			int i=0;
			while (pagelist.MoveNext())
				linkIds[i++] = pagelist.Key as string;

			
			Hashtable linkAndPageList = affectedServicePagesUrl(lpath, linkIds);
			IDictionaryEnumerator pagelist2 = linkAndPageList.GetEnumerator();
			i=0;
			while (pagelist2.MoveNext())
			{
				string pageId = pagelist2.Key as string;
				string url = pagelist2.Value as string;
				// Each page is read whole and then overwritten, not appended to; its url is
				// appended to the service folder path after four parent steps.
				StreamReader sr = new StreamReader(dpath+"../../../../"+url);
				string text = sr.ReadToEnd();
				sr.Close();
				StringBuilder sb = new StringBuilder(text);
				// pages is keyed by the trimmed subpage id, so this is the service's own subpage
				// url, used as the link href.
				string linkInPage = (string)pages[pageId];
				string finalString = "";
				if(IsCreate)
					finalString = insertLinkInString(sb,linkInPage,pageId, XCond);
				else
					finalString = deleteLinkInString(sb, servName, servVers);
				StreamWriter sw = new StreamWriter(dpath+"../../../../"+url,false);
				sw.Write(finalString);
				sw.Close();
			}
		}

		/// <summary>
		/// Finds the anchor whose span, from a SubPageIdd marker to its "&gt;&lt;/a&gt;", contains
		/// SubPageId. It then inserts a bulleted &lt;ul&gt; block right after that anchor. The id
		/// test is a substring match within the span. Each miss moves StartStr past the anchor just
		/// checked, and running out of markers throws.
		/// </summary>
		private static string insertLinkInString(StringBuilder bu, string link, string SubPageId, string XCond)
		{
			String textInFile = bu.ToString();
			bool IsPageIdNotFound = true;
			int StartStr = 0;
			int EndStr = 0;
			while (IsPageIdNotFound)
			{
				int Subpageidd = textInFile.IndexOf("SubPageIdd",StartStr);
				if (Subpageidd == -1)
					throw new Exception("SubPageIdd for the page Id" + SubPageId + " is not found\n");
				// EndStr lands on the final '>' of "></a>": if "></a>" starts at 200, EndStr is
				// 204 and the block goes in at 205.
				EndStr = textInFile.IndexOf("></a>", Subpageidd) + 4;
				int linkidd = textInFile.IndexOf(SubPageId, Subpageidd, EndStr - Subpageidd);
				if (linkidd != -1)
					IsPageIdNotFound = false;
				else
					StartStr = EndStr;
			}
			String ulTag = "<ul>";
			String liTag = "<li style=\"x-condition:";
			String attr = XCond+";\"\n\t\t";
			String attr2 = "class=kadov-p-CBulletShort2><p class=BulletShort2 ";
			String attr3 = "style=\"x-condition:";
			String pCondition = XCond+";\"><a href=\"";
			String attr4 = "\" target=\"_blank\">";
			String servName1 = servName + " " + servVers;
			String str = " </a></p></li>";
			String endUlTag = "</ul>";
			String fullString = "\n"+ ulTag+"\n" + liTag + attr+attr2+attr3+pCondition+link+attr4+servName1+str + "\n"+endUlTag;
			// An identical block found after the anchor is removed before inserting, so running
			// create twice leaves one copy. The removal lies past EndStr + 1, so the insert
			// position does not move.
			int tempIndex = textInFile.IndexOf(fullString, EndStr + 1);
			if(tempIndex != -1)
				bu.Remove(tempIndex, fullString.Length);
			bu.Insert(EndStr + 1, fullString);
			textInFile = bu.ToString();
			return textInFile;
		}
		/// <summary>
		/// Unlike insertion, this anchors on the first SubPageIdd marker in the page whatever its
		/// id, then looks for the service's link text after it. If that text is absent, the page
		/// comes back unchanged.
		/// </summary>
		private static String deleteLinkInString(StringBuilder bu, string serviceName, string serviceVer)
		{
			String textInFile = bu.ToString();
			int Subpageidd = textInFile.IndexOf("SubPageIdd");
			int EndStr = textInFile.IndexOf("></a>", Subpageidd) + 4;
			String servName = serviceName + " " + serviceVer;
			int servNameIndex = textInFile.IndexOf(servName,EndStr);
			if(servNameIndex == -1)
				return textInFile;
			String lconstr = "</ul>";
			int lconstrIndex = textInFile.IndexOf(lconstr,servNameIndex);
			bool IsUlTagFound = true;
			int m;
			// Steps through each "<ul>" between the anchor and the link text, so EndStr ends on
			// the last one before the name. The removal then runs from there through the first
			// "</ul>" after the name, which takes out the block insertLinkInString adds.
			while(IsUlTagFound)
			{
				m = textInFile.IndexOf("<ul>",EndStr+1,servNameIndex-EndStr);
				if(m == -1)
					IsUlTagFound = false;
				else
					EndStr = m;
			}	
			int newCount = lconstrIndex + lconstr.Length - EndStr;
			bu.Remove(EndStr,newCount);
			textInFile = bu.ToString();
			return textInFile;
		}

		private static Hashtable relevantPageIdsForInstalledServices(string dirpath)
		{
			string path1 = dirpath+"/helpSubData.xml";
			String CommonNotToAddSubPage = "../../default/NothingMoreToAdd.htm";
			if(!File.Exists(path1))
				return null;
			XmlNodeList iL = getXmlNodeList(path1,"SubPage");
			Hashtable linkIds = new Hashtable();
			if(iL == null)
				return linkIds;
			foreach (XmlNode nd in iL)
			{
				string LinkId = nd.Attributes["Id"].Value;
				string linkid = null;
				// Any id containing an 8 or 9 loses its last character, e.g. "P19" becomes "P1".
				// Ids that then coincide make Hashtable.Add throw.
				if(LinkId.LastIndexOf("8") != -1 || LinkId.LastIndexOf("9") != -1)
					linkid = LinkId.Substring(0,LinkId.Length -1);
				else
					linkid = LinkId;
				string Url= nd.Attributes["Url"].Value;
				// Subpages pointing at the shared NothingMoreToAdd page get no link.
				if(!Url.Equals(CommonNotToAddSubPage))
					linkIds.Add(linkid, Url);
			}
			return linkIds;
		}

		private static Hashtable affectedServicePagesUrl(string dirpath, String[] listOfLinkIds)
		{
			string path1 = dirpath+"/helpData.xml";
			XmlNodeList iL = getXmlNodeList(path1,"Page");
			Hashtable tempStr = new Hashtable();
			if(iL == null)
				return tempStr;
			// Each wanted id is matched against every Page element. The url fragment is dropped,
			// so "main.htm#top" maps to "main.htm". A second Page with the same matching id makes
			// Add throw.
			for(int i=0;i<listOfLinkIds.Length;i++)
			{
				foreach (XmlNode nd in iL)
				{
					string id = nd.Attributes["Id"].Value;
					string val = nd.Attributes["Url"].Value;
					if(listOfLinkIds[i].Equals(id))
					{
						int index = 0;
						string tip = null;
						if((index = val.IndexOf("#"))!= -1)
							tip = val.Substring(0,index);
						else
							tip = val;
						tempStr.Add(id,tip);
					}
				}
			}			
			return tempStr;
		}
		private static XmlNodeList getXmlNodeList(string path,string tagname)
		{
			XmlTextReader reader = new XmlTextReader(path);
			// With no resolver, external DTDs and entities referenced by the help XML are not
			// fetched.
			reader.XmlResolver = null;
			XmlDataDocument doc = new XmlDataDocument();
			doc.Load(reader);
			// The returned list keeps a reference into the loaded document, so clearing doc and
			// closing the reader afterwards does not empty it.
			XmlNodeList iterList = doc.GetElementsByTagName(tagname);
			doc = null;
			reader.Close();
			return iterList;
		}

		private static void showUseCommand()
		{
			Console.WriteLine("Correct Use\n");
			Console.WriteLine("While creating the link - \"ServiceHelpMaker <ServiceName> <ServiceVersion> <install cp dir> <x-condition> C\"\n");
			Console.WriteLine("While deleting the link - \"ServiceHelpMaker <ServiceName> <ServiceVersion> <install cp dir> D\"\n");
		}

		private static string stringCorrection(string arg)
		{
			string rStr;
			// Quotes become spaces and the value is trimmed. A single trailing backslash is then
			// removed, so "\"C:\\cp\\\"" becomes "C:\\cp".
			if(arg.IndexOf('"') != -1)
				rStr = arg.Replace('"',' ');
			else
				rStr = arg;
			string dStr = rStr.Trim();
			if(dStr.LastIndexOf("\\") == (dStr.Length - 1))
				rStr = dStr.Remove((dStr.Length-1),1);
			else
				rStr = dStr;
			return rStr;
		}

	}
}
