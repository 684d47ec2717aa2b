/*
 * Writes books through the window and directly through UMD_GENEGINE, then parses the files back to
 * check them. Each test gets a fresh temporary folder, which is deleted afterwards. UmdBook walks
 * the '#' heads and '$' blocks. It files each block either as a table, under the id of the flag-1
 * head just before it, or as a content piece. Content() inflates the pieces and checks their
 * Adler-32 trailers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Windows.Forms;
using NUnit.Framework;

namespace Ikari.Tests
{
	[TestFixture]
	public class MakeTests
	{
		private string iDir;

		[SetUp]
		public void NewFolder()
		{
			// A GUID in the name keeps the folder unique for each test.
			iDir = Path.Combine(Path.GetTempPath(), "ikari-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(iDir);
		}

		[TearDown]
		public void RemoveFolder()
		{
			Directory.Delete(iDir, true);
		}

		// 按 umd-format.md 读回的 UMD 文件...
		private class UmdBook
		{
			public Dictionary<int, byte[]> iHeads = new Dictionary<int, byte[]>();
			public Dictionary<int, byte[]> iTables = new Dictionary<int, byte[]>();
			public List<byte[]> iPieces = new List<byte[]>();
			public int iLength;

			public UmdBook(string file)
			{
				byte[] data = File.ReadAllBytes(file);
				iLength = data.Length;
				Assert.AreEqual(new byte[] {0x89, 0x9B, 0x9A, 0xDE}, Slice(data, 0, 4));
				// Holds the id of the last flag-1 head still waiting for its block, or -1 when the
				// next block is a content piece.
				int table = -1;
				int pos = 4;
				while (pos < data.Length)
				{
					if (data[pos] == 0x23)
					{
						// A head is a marker byte, a little-endian 16-bit id, a flag byte and a
						// length byte that counts those 5 bytes.
						int id = BitConverter.ToUInt16(data, pos + 1);
						int length = data[pos + 4];
						iHeads[id] = Slice(data, pos + 5, length - 5);
						// 0x0C has flag 1 but ends the file with no block after it, so it must not
						// claim one.
						table = data[pos + 3] == 1 && id != 0x0C ? id : -1;
						pos += length;
					}
					else
					{
						Assert.AreEqual(0x24, data[pos], "第 {0} 字节既不是「#」也不是「$」", pos);
						// The block length sits after the marker and the 4-byte id and counts all
						// 9 header bytes.
						int length = BitConverter.ToInt32(data, pos + 5);
						if (table >= 0)
						{
							iTables[table] = Slice(data, pos + 9, length - 9);
						}
						else
						{
							iPieces.Add(Slice(data, pos + 9, length - 9));
						}
						// Reset after every block, so only the block right after a table head is
						// filed under its id.
						table = -1;
						pos += length;
					}
				}
			}

			public string Head(int id)
			{
				return Encoding.Unicode.GetString(iHeads[id]);
			}

			// 解压并连接各内容块...
			public byte[] Content()
			{
				MemoryStream content = new MemoryStream();
				foreach (byte[] piece in iPieces)
				{
					Assert.AreEqual(new byte[] {0x78, 0x9C}, Slice(piece, 0, 2));
					MemoryStream inflated = new MemoryStream();
					// Skips the 2-byte zlib header and leaves out the 4-byte trailer: 2 + 4 = 6
					// bytes removed.
					new DeflateStream(new MemoryStream(piece, 2, piece.Length - 6), CompressionMode.Decompress).CopyTo(inflated);
					// 核对 zlib 尾部的 Adler-32（高位在前）...
					uint a = 1, b = 0;
					foreach (byte c in inflated.ToArray())
					{
						a = (a + c) % 65521;
						b = (b + a) % 65521;
					}
					int end = piece.Length - 4;
					// The trailer is read high byte first, matching how Compress writes it.
					Assert.AreEqual((b << 16) | a, (uint)(piece[end] << 24 | piece[end + 1] << 16 | piece[end + 2] << 8 | piece[end + 3]));
					inflated.WriteTo(content);
				}
				return content.ToArray();
			}

			private static byte[] Slice(byte[] data, int start, int length)
			{
				byte[] b = new byte[length];
				Array.Copy(data, start, b, 0, length);
				return b;
			}
		}

		// 从窗口制作：两个目录、缺省封面，读回书名、作者、目录、内容、封面...
		[Test]
		public void MakeWritesBookFromTheWindow()
		{
			byte[] titledCover;
			using (FormDriver d = new FormDriver())
			{
				d.Get<TextBox>("tbTitle").Text = "制作测试";
				d.Get<TextBox>("tbAuthor").Text = "作者甲";
				d.Get<TextBox>("tbSaveTo").Text = iDir;
				// Visiting the cover tab first creates cover.jpg.tmp. The engine prefers that
				// file, and the check at the end compares against it.
				d.SelectTab(1);
				d.SelectTab(2);
				d.AddChapter("第一章");
				d.Type("第一行\r\n第二行");
				d.Answering("Yes", delegate { d.AddChapter("Chapter 2"); });
				d.Type("Second chapter");
				d.SelectTab(3);
				ListBox.ObjectCollection checkList = d.Get<ListBox>("lbCheckList").Items;
				// Visiting the last tab fills the check list with one title line per chapter.
				Assert.Contains("　　　　标题：第一章", checkList);
				Assert.Contains("　　　　标题：Chapter 2", checkList);

				// Making the book should show exactly one success message, and the progress bar
				// should finish full.
				Assert.AreEqual(new string[] {"制作成功!"}, d.Answering("OK", delegate { d.Call("btGO_Click"); }).ToArray());
				Assert.AreEqual(d.iForm.pbar.Maximum, d.iForm.pbar.Value);
				titledCover = File.ReadAllBytes(Path.Combine(Path.GetDirectoryName(typeof(frmMain).Assembly.Location), "cover.jpg.tmp"));
			}

			UmdBook book = new UmdBook(Path.Combine(iDir, "制作测试.umd"));
			Assert.AreEqual("制作测试", book.Head(0x02));
			Assert.AreEqual("作者甲", book.Head(0x03));
			byte[] titles = book.iTables[0x84];
			// The first title entry is 1 length byte plus 6 bytes. The second length therefore
			// sits at index 7 and its text starts at 8.
			Assert.AreEqual(6, titles[0]);
			Assert.AreEqual("第一章", Encoding.Unicode.GetString(titles, 1, 6));
			Assert.AreEqual("Chapter 2", Encoding.Unicode.GetString(titles, 8, titles[7]));
			string content = Encoding.Unicode.GetString(book.Content());
			int second = BitConverter.ToInt32(book.iTables[0x83], 4) / 2;
			Assert.AreEqual(0, BitConverter.ToInt32(book.iTables[0x83], 0));
			Assert.AreEqual("第一行\u2029第二行", content.Substring(0, second));
			Assert.AreEqual("Second chapter", content.Substring(second));
			int cid = BitConverter.ToInt32(book.iHeads[0x0A], 0);
			Assert.That(cid, Is.InRange(100000000, 1000000000));
			Assert.AreEqual(titledCover, book.iTables[0x82]);
			Assert.AreEqual(titledCover, File.ReadAllBytes(Path.Combine(iDir, "制作测试.jpg")));
			// The closing head holds the whole file length.
			Assert.AreEqual(book.iLength, BitConverter.ToInt32(book.iHeads[0x0C], 0));
		}

		// 拒绝：没有目录时警告且不写文件；保存目录不存在...
		[Test]
		public void MakeRefusesNoChaptersAndMissingFolder()
		{
			using (FormDriver d = new FormDriver())
			{
				d.Get<TextBox>("tbSaveTo").Text = iDir;
				d.SelectTab(3);
				// With no chapters, Initialize fails, one message with the init-error prefix
				// appears, and no file is created.
				List<string> texts = d.Answering("OK", delegate { d.Call("btGO_Click"); });
				Assert.AreEqual(1, texts.Count);
				StringAssert.StartsWith("初始化生成引擎错误：", texts[0]);
				Assert.IsEmpty(Directory.GetFiles(iDir));
			}

			ArrayList chapters = new ArrayList(new string[] {"正文"});
			ArrayList titles = new ArrayList(new string[] {"第一章"});
			string error;
			// A missing save folder is refused, and the message names the path.
			Assert.IsFalse(new UMD_GENEGINE().Initialize("书", "作者", "2004", "7", "30", "其他类别", "（无）", "DIY_GENERATED", "", 100000001,
				Path.Combine(iDir, "不存在"), ref chapters, ref titles, out error));
			StringAssert.Contains("不存在", error);
		}

		// 规则：超过 32768 字节的内容分成多块并能解压还原；没有封面文件则没有 0x82 块...
		[Test]
		public void LongTextIsCutIntoPiecesAndNoCoverGivesNoCoverBlock()
		{
			// 40000 chars make 80000 UTF-16 bytes, which split into 3 pieces.
			string text = new string('文', 40000);
			ArrayList chapters = new ArrayList(new string[] {text});
			ArrayList titles = new ArrayList(new string[] {"长章"});
			string error;
			UMD_GENEGINE umd = new UMD_GENEGINE();
			// Neither this path nor its ".tmp" twin exists, so no cover is written.
			Assert.IsTrue(umd.Initialize("长书", "作者", "2004", "7", "30", "其他类别", "（无）", "DIY_GENERATED", Path.Combine(iDir, "无封面.jpg"), 100000001,
				iDir, ref chapters, ref titles, out error));
			ProgressBar pbar = new ProgressBar();
			Assert.IsTrue(umd.Make(ref pbar, out error), error);

			UmdBook book = new UmdBook(Path.Combine(iDir, "长书.umd"));
			Assert.AreEqual(3, book.iPieces.Count);
			Assert.AreEqual(text, Encoding.Unicode.GetString(book.Content()));
			Assert.IsFalse(book.iTables.ContainsKey(0x82));
			Assert.IsFalse(File.Exists(Path.Combine(iDir, "长书.jpg")));
		}
	}
}
