/*
 * Builds a text UMD e-book from chapter strings and header fields, and copies the cover next to
 * it. Initialize must run first: it checks its inputs and stores them in fields that Make reads.
 * Make joins the chapters into one UTF-16LE buffer and writes '#' heads and '$' blocks in a fixed
 * order. That order is book info, chapter offset and title tables, zlib-compressed content pieces,
 * content id, the piece index, an optional cover, and the closing file length. WriteHead,
 * WriteBlock and WriteTable frame each record, and the shared Random supplies the 4-byte ids that
 * pair a head with its block.
 */
using System;
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Windows.Forms;

namespace Ikari
{
	/// <summary>
	/// UMD_GENEGINE 文本型 UMD 电子书生成引擎。
	/// </summary>
	public class UMD_GENEGINE
	{
		#region constants

		// UMD 文件标识
		private static readonly byte[] UMD_MAGIC = {0x89, 0x9B, 0x9A, 0xDE};
		// 内容分块大小（字节）
		private const int UMD_BLOCK_SIZE	= 32768;
		// UMD 中的换行符（段落分隔符 U+2029）
		private const string UMD_RETURN		= "\u2029";
		// Windows 换行符
		private const string UMD_MSDOS_RETURN	= "\r\n";
		// UNIX 换行符
		private const string UMD_UNIX_RETURN	= "\n";
		#endregion

		#region 定义...

		// 书名、作者、出版年月日、作品类型、出版发行、制作者
		private string[] iHeads;
		// 「封面」图片名
		private string iCoverFile;
		// 内容编号
		private int iCid;
		// 保存目录
		private string iSaveTo;
		// 「章节」数组
		private ArrayList iChapter;
		// 「目录标题」数组
		private ArrayList iChapStr;
		// 随机数（各数据块的随机标识）
		private Random iRandom = new Random();

		#endregion

		#region 主要方法...

		// 初始化：检查并保存制作参数...
		public bool Initialize(string title, string author, string year, string month, string day, string genre, string publisher, string vendor, string coverFile, int cid, string saveTo, ref ArrayList chapters, ref ArrayList chapterTitles, out string error)
		{
			// Returns false with a message when there are no titles or the save folder does not
			// exist; nothing is stored in that case. Only the title count is checked, so chapters
			// needs at least as many entries, because Make indexes it by title position.
			error = "";
			// 没有任何目录则无法制作...
			if (chapterTitles.Count <= 0)
			{
				error = "没有任何章节，请先在「3-目录内容」中添加目录！";
				return false;
			}
			// 保存目录必须存在...
			if (!Directory.Exists(saveTo))
			{
				error = String.Format("保存目录不存在：{0}", saveTo);
				return false;
			}
			// The position in this array sets the head id in Make (0x02 + index), so the title is
			// written as 0x02, the author as 0x03 and the vendor as 0x09.
			iHeads = new string[] {title, author, year, month, day, genre, publisher, vendor};
			iCoverFile = coverFile;
			iCid = cid;
			iSaveTo = saveTo;
			iChapter = chapters;
			iChapStr = chapterTitles;
			return true;
		}

		// 生成 UMD 文件及封面文件...
		public bool Make(ref ProgressBar pbar, out string error)
		{
			error = "";
			try
			{
				// 合并各章内容，并记下每章的起始字节位置...
				int[] offsets = new int[iChapStr.Count];
				StringBuilder text = new StringBuilder();
				for (int i = 0; i < iChapStr.Count; i++)
				{
					// Offsets are byte positions in the UTF-16 content, so two bytes per char. For
					// example, a first chapter "第一行\r\n第二行" is 7 chars after the newline swap, so
					// the second chapter starts at 14.
					offsets[i] = text.Length * 2;
					// "\r\n" must be replaced before "\n". In the other order each Windows line
					// break would leave a stray "\r" before the paragraph separator.
					text.Append(((string)iChapter[i]).Replace(UMD_MSDOS_RETURN, UMD_RETURN).Replace(UMD_UNIX_RETURN, UMD_RETURN));
				}
				byte[] content = Encoding.Unicode.GetBytes(text.ToString());

				// 保存的文件名（不含扩展名）：保存目录下的书名...
				string book = Path.Combine(iSaveTo, iHeads[0]);
				// The book title is used as the file name, and an existing file with that name is
				// overwritten.
				FileStream f = new FileStream(book + ".umd", FileMode.Create);
				BinaryWriter w = new BinaryWriter(f);
				try
				{
					w.Write(UMD_MAGIC);
					// 文件类型：文本...
					WriteHead(w, 0x01, 0, 3);
					w.Write((byte)0x01);
					w.Write((ushort)iRandom.Next(0x10000));
					// 书名、作者等基本信息...
					for (int i = 0; i < iHeads.Length; i++)
					{
						byte[] b = Encoding.Unicode.GetBytes(iHeads[i]);
						WriteHead(w, 0x02 + i, 0, b.Length);
						w.Write(b);
					}
					// 内容总长度...
					WriteHead(w, 0x0B, 0, 4);
					w.Write((uint)content.Length);

					// 章节位置表...
					MemoryStream table = new MemoryStream();
					BinaryWriter tw = new BinaryWriter(table);
					// Each offset is written as a 4-byte little-endian int, one per chapter, in
					// chapter order.
					foreach (int offset in offsets)
					{
						tw.Write(offset);
					}
					WriteTable(w, 0x83, table.ToArray());
					// 章节标题表...
					table.SetLength(0);
					foreach (string title in iChapStr)
					{
						// Each title is written as a one-byte byte length followed by its UTF-16
						// bytes, so "第一章" is written as the byte 6 and then six bytes.
						byte[] b = Encoding.Unicode.GetBytes(title);
						tw.Write((byte)b.Length);
						tw.Write(b);
					}
					WriteTable(w, 0x84, table.ToArray());

					// 内容分块压缩写入，同时推进进度条...
					int pieces = (content.Length + UMD_BLOCK_SIZE - 1) / UMD_BLOCK_SIZE;
					table.SetLength(0);
					pbar.Value = 0;
					for (int k = 0; k < pieces; k++)
					{
						uint r = NewRandom();
						// The last piece is shorter, which is why Math.Min limits the count to the
						// bytes that remain.
						WriteBlock(w, r, Compress(content, k * UMD_BLOCK_SIZE, Math.Min(UMD_BLOCK_SIZE, content.Length - k * UMD_BLOCK_SIZE)));
						// The random id of each content piece is collected in order and later
						// written as the 0x81 index table.
						tw.Write(r);
						// With Maximum 100 and 3 pieces, the bar reads 33, 66 and then 100.
						pbar.Value = pbar.Maximum * (k + 1) / pieces;
					}
					// 无授权密钥...
					WriteHead(w, 0xF1, 0, 16);
					w.Write(new byte[16]);
					// 内容编号...
					WriteHead(w, 0x0A, 0, 4);
					w.Write(iCid);
					// 内容块索引表...
					WriteTable(w, 0x81, table.ToArray());

					// 封面：优先使用临时封面文件...
					string cover = File.Exists(iCoverFile + ".tmp") ? iCoverFile + ".tmp" : iCoverFile;
					if (File.Exists(cover))
					{
						byte[] jpg = File.ReadAllBytes(cover);
						uint r = NewRandom();
						// This head carries 5 bytes of its own, a 0x01 byte and the random id, and
						// the block that follows repeats the same id.
						WriteHead(w, 0x82, 1, 5);
						w.Write((byte)0x01);
						w.Write(r);
						WriteBlock(w, r, jpg);
						// 同时将封面保存至保存目录...
						File.WriteAllBytes(book + ".jpg", jpg);
					}
					// 文件结束：文件总长度...
					WriteHead(w, 0x0C, 1, 4);
					// The value is the final file length: the 5-byte head is already written, and
					// only these 4 bytes remain after the current position.
					w.Write((uint)(f.Position + 4));
				}
				finally
				{
					// Closing the writer also closes the FileStream, even when an exception is
					// thrown. The outer catch turns that exception into the returned message.
					w.Close();
				}
			}
			catch (Exception ex)
			{
				error = ex.Message;
				return false;
			}
			return true;
		}

		// 写入「#」头部：标识、标志、长度（含头部 5 字节）...
		private void WriteHead(BinaryWriter w, int id, byte flag, int length)
		{
			// The one-byte length counts the 5 header bytes, so a 4-byte payload is stored as 9.
			w.Write((byte)0x23);
			w.Write((ushort)id);
			w.Write(flag);
			w.Write((byte)(5 + length));
		}

		// 写入「$」数据块：随机标识、长度（含头部 9 字节）、数据...
		private void WriteBlock(BinaryWriter w, uint r, byte[] data)
		{
			// The stored length includes the 9 header bytes (marker, id, length), so a 100-byte
			// block is stored as 109.
			w.Write((byte)0x24);
			w.Write(r);
			w.Write((uint)(9 + data.Length));
			w.Write(data);
		}

		// 写入带随机标识的头部及其数据块...
		private void WriteTable(BinaryWriter w, int id, byte[] data)
		{
			// The head has flag 1 and carries the same random id as the block that follows. The
			// reader in the tests pairs the two by this order.
			uint r = NewRandom();
			WriteHead(w, id, 1, 4);
			w.Write(r);
			WriteBlock(w, r, data);
		}

		// 取得 4 字节随机标识...
		private uint NewRandom()
		{
			byte[] b = new byte[4];
			iRandom.NextBytes(b);
			// The four random bytes are read in machine byte order. Any value is acceptable
			// because it serves only as an id.
			return BitConverter.ToUInt32(b, 0);
		}

		// 以 zlib 格式压缩：2 字节头部、deflate 数据、Adler-32（高位在前）...
		private byte[] Compress(byte[] data, int offset, int count)
		{
			MemoryStream ms = new MemoryStream();
			ms.WriteByte(0x78);
			ms.WriteByte(0x9C);
			// leaveOpen is true so that closing the DeflateStream flushes the final deflate block
			// but keeps ms open for the trailer.
			DeflateStream ds = new DeflateStream(ms, CompressionMode.Compress, true);
			ds.Write(data, offset, count);
			ds.Close();
			// The Adler-32 is computed over the uncompressed slice. Empty input gives a=1 and b=0,
			// which is 0x00000001; one byte 0x41 gives a=b=0x42, which is 0x00420042.
			uint a = 1, b = 0;
			for (int i = offset; i < offset + count; i++)
			{
				a = (a + data[i]) % 65521;
				b = (b + a) % 65521;
			}
			uint adler = (b << 16) | a;
			ms.WriteByte((byte)(adler >> 24));
			ms.WriteByte((byte)(adler >> 16));
			ms.WriteByte((byte)(adler >> 8));
			ms.WriteByte((byte)adler);
			return ms.ToArray();
		}

		#endregion
	}
}
