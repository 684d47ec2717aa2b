/*
 * Drives the main window on the chapter tab through FormDriver. It checks that the title list, the
 * count label, the edit box and the private iChapter list stay in step through adds, a rename,
 * deletes, loading files and a rejected empty title. A second test checks that leaving the info
 * tab with an empty title or author shows a warning and returns to the first tab.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Windows.Forms;
using NUnit.Framework;

namespace Ikari.Tests
{
	[TestFixture]
	public class ChapterTests
	{
		// 「3-目录内容」：添加、改名、删除目录，计数与选中项、内容保持一致...
		[Test]
		public void AddRenameDeleteKeepsListCountAndTextsInStep()
		{
			using (FormDriver d = new FormDriver())
			{
				ListBox lbChapters = d.Get<ListBox>("lbChapters");
				d.SelectTab(2);
				d.AddChapter("第一章");
				d.Type("甲文");
				// After typed text, adding another chapter is expected to raise exactly one
				// prompt, answered Yes. The later iChapter check shows the typed texts were kept.
				Assert.AreEqual(1, d.Answering("Yes", delegate { d.AddChapter("第二章"); }).Count);
				d.Type("乙文");
				Assert.AreEqual(1, d.Answering("Yes", delegate { d.AddChapter("第三章"); }).Count);
				d.Type("丙文");
				Assert.AreEqual(1, d.Answering("Yes", delegate { d.AddChapter("第四章"); }).Count);
				d.Type("丁文");
				Assert.AreEqual("目录(4)", d.Get<Label>("lbChapter").Text);

				// Moving the selection away from edited text also raises one prompt.
				Assert.AreEqual(1, d.Answering("Yes", delegate { lbChapters.SelectedIndex = 2; }).Count);
				d.Get<TextBox>("tbCurrChapStr").Text = "终章";
				d.Call("btRenChap_Click");
				// The rename hits "第三章" at index 2, and this delete then removes "第二章". That
				// leaves 第一章, 终章 and 第四章, with index 1 now holding 终章 and its text 丙文.
				lbChapters.SelectedIndex = 1;
				d.Call("btDelChap_Click");

				Assert.AreEqual("目录(3)", d.Get<Label>("lbChapter").Text);
				Assert.AreEqual(new object[] {"第一章", "终章", "第四章"}, new ArrayList(lbChapters.Items).ToArray());
				Assert.AreEqual(1, lbChapters.SelectedIndex);
				Assert.AreEqual("丙文", d.Get<TextBox>("tbText").Text);
				Assert.AreEqual(new object[] {"甲文", "丙文", "丁文"}, d.Get<ArrayList>("iChapter").ToArray());

				// 删除刚改过内容的目录：改动随之丢弃，不提示，也不写入别的目录...
				lbChapters.SelectedIndex = 2;
				d.Type("丁文改");
				// No prompt is expected here. The edit belongs to the chapter being deleted, and
				// the later checks show it is not saved into any list entry.
				Assert.AreEqual(0, d.Answering("Yes", delegate { d.Call("btDelChap_Click"); }).Count);
				Assert.AreEqual(new object[] {"第一章", "终章"}, new ArrayList(lbChapters.Items).ToArray());
				Assert.AreEqual(new object[] {"甲文", "丙文"}, d.Get<ArrayList>("iChapter").ToArray());
				Assert.AreEqual("丙文", d.Get<TextBox>("tbText").Text);

				// 添加文件：另一程序正打开着（只许读取）的 UTF-16LE 文本，以及空文件...
				string file = Path.Combine(Path.GetTempPath(), "ikari-" + Guid.NewGuid().ToString("N") + ".txt");
				d.Get<OpenFileDialog>("dlgOpenFile").FileName = file;
				try
				{
					File.WriteAllText(file, "文件里的内容", Encoding.Unicode);
					// The file is held open with read-only sharing, so the form has to load it
					// without asking for write access.
					using (new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
					{
						// "Open" clicks the file dialog button, and the dialog picks up the
						// FileName preset above.
						Assert.AreEqual(1, d.Answering("Open", delegate { d.Call("btAddFile_Click"); }).Count);
					}
					Assert.AreEqual("文件里的内容", d.Get<TextBox>("tbText").Text);
					// Loaded file text counts as an unsaved change.
					Assert.IsTrue(d.Get<Label>("lbModified").Visible);

					File.WriteAllBytes(file, new byte[0]);
					// An empty file loads as empty text, and the dialog still appears once.
					Assert.AreEqual(1, d.Answering("Open", delegate { d.Call("btAddFile_Click"); }).Count);
					Assert.AreEqual("", d.Get<TextBox>("tbText").Text);
				}
				finally
				{
					File.Delete(file);
				}

				d.Get<TextBox>("tbCurrChapStr").Text = "";
				// A blank title produces exactly this one message, and the list keeps its two
				// entries.
				Assert.AreEqual(new string[] {"您输入的标题不合法！"}, d.Answering("OK", delegate { d.Call("btAddChap_Click"); }).ToArray());
				Assert.AreEqual(2, lbChapters.Items.Count);
			}
		}

		// 「1-基本信息」：书名或作者为空时警告并回到本页...
		[Test]
		public void LeavingInfoWithEmptyTitleOrAuthorWarnsAndComesBack()
		{
			using (FormDriver d = new FormDriver())
			{
				TabControl tabs = d.Get<TabControl>("tabs");
				d.Get<TextBox>("tbTitle").Text = "";
				// The warning is expected whichever tab is requested; SelectedIndex must end up
				// back at 0.
				Assert.AreEqual(new string[] {"请填写书名！"}, d.Answering("OK", delegate { d.SelectTab(2); }).ToArray());
				Assert.AreEqual(0, tabs.SelectedIndex);

				d.Get<TextBox>("tbTitle").Text = "书名";
				d.Get<TextBox>("tbAuthor").Text = "";
				Assert.AreEqual(new string[] {"请填写作者！"}, d.Answering("OK", delegate { d.SelectTab(3); }).ToArray());
				Assert.AreEqual(0, tabs.SelectedIndex);
			}
		}
	}
}
