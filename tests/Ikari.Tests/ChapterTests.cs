using System;
using System.Collections;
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
				Assert.AreEqual(1, d.Answering("Yes", delegate { d.AddChapter("第二章"); }).Count);
				d.Type("乙文");
				Assert.AreEqual(1, d.Answering("Yes", delegate { d.AddChapter("第三章"); }).Count);
				d.Type("丙文");
				Assert.AreEqual(1, d.Answering("Yes", delegate { d.AddChapter("第四章"); }).Count);
				d.Type("丁文");
				Assert.AreEqual("目录(4)", d.Get<Label>("lbChapter").Text);

				Assert.AreEqual(1, d.Answering("Yes", delegate { lbChapters.SelectedIndex = 2; }).Count);
				d.Get<TextBox>("tbCurrChapStr").Text = "终章";
				d.Call("btRenChap_Click");
				lbChapters.SelectedIndex = 1;
				d.Call("btDelChap_Click");

				Assert.AreEqual("目录(3)", d.Get<Label>("lbChapter").Text);
				Assert.AreEqual(new object[] {"第一章", "终章", "第四章"}, new ArrayList(lbChapters.Items).ToArray());
				Assert.AreEqual(1, lbChapters.SelectedIndex);
				Assert.AreEqual("丙文", d.Get<TextBox>("tbText").Text);
				Assert.AreEqual(new object[] {"甲文", "丙文", "丁文"}, d.Get<ArrayList>("iChapter").ToArray());

				d.Get<TextBox>("tbCurrChapStr").Text = "";
				Assert.AreEqual(new string[] {"您输入的标题不合法！"}, d.Answering("OK", delegate { d.Call("btAddChap_Click"); }).ToArray());
				Assert.AreEqual(3, lbChapters.Items.Count);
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
