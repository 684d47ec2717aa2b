/*
 * Checks the cover tab. On entry, the window draws the book title onto the default cover and saves
 * the result as cover.jpg.tmp in the application folder. Choosing a cover file that is too large
 * is refused, and the default cover stays in use.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using NUnit.Framework;

namespace Ikari.Tests
{
	[TestFixture]
	public class StartTests
	{
		// 启动后进入「2-封面图片」：缺省封面写上书名，存为 cover.jpg.tmp；选择过大的封面被拒绝...
		[Test]
		public void CoverTabDrawsTitleOnDefaultCover()
		{
			string dir = Path.GetDirectoryName(typeof(frmMain).Assembly.Location);
			using (FormDriver d = new FormDriver())
			{
				d.Get<TextBox>("tbTitle").Text = "封面测试";
				d.SelectTab(1);

				using (Bitmap made = new Bitmap(Path.Combine(dir, "cover.jpg.tmp")))
				using (Bitmap cover = new Bitmap(Path.Combine(dir, "cover.jpg")))
				{
					Assert.AreEqual(new Size(176, 208), made.Size);
					int changed = 0;
					for (int x = 0; x < made.Width; x++)
					{
						for (int y = 0; y < made.Height; y++)
						{
							// Counts pixels made brighter by more than 0.3 than on the plain
							// cover; over 20 such pixels means the title was drawn.
							if (made.GetPixel(x, y).GetBrightness() - cover.GetPixel(x, y).GetBrightness() > 0.3)
							{
								changed++;
							}
						}
					}
					Assert.Greater(changed, 20, "封面上没有写上书名");
				}
				Assert.AreEqual("您的缺省封面保存在：\n" + Path.Combine(dir, "封面测试.jpg"), d.Get<Label>("lbDefCover").Text);

				// 选择封面：过大的封面被拒绝，取消后仍用原封面...
				string big = Path.Combine(Path.GetTempPath(), "ikari-" + Guid.NewGuid().ToString("N") + ".jpg");
				// A 20000-byte file, which the form must reject as too large.
				File.WriteAllBytes(big, new byte[20000]);
				d.Get<OpenFileDialog>("dlgOpenFile").FileName = big;
				// Open picks the file, OK closes the size warning, and Cancel closes any later
				// dialog, so texts[1] is the warning.
				List<string> texts = d.Answering(new string[] {"Open", "OK", "Cancel"}, delegate { d.Call("btOpenCover_Click"); });
				File.Delete(big);
				Assert.AreEqual("您指定的封面文件过大！", texts[1]);
				d.SelectTab(3);
				Assert.Contains("封面文件：" + Path.Combine(dir, "cover.jpg"), d.Get<ListBox>("lbCheckList").Items);
			}
		}
	}
}
