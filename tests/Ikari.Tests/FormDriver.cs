/*
 * Opens the real main window and acts on it the way a user would. It reads private fields and
 * calls private event handlers by reflection, and pumps the message queue after each step.
 * Answering runs an action while a 50 ms WinForms timer presses a named button on any other open
 * form. Those buttons close modal message boxes and file dialogs that would otherwise block the
 * call. It returns what each answered dialog showed.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace Ikari.Tests
{
	/// <summary>
	/// 测试辅助：显示 frmMain，像用户一样切换页面、点击按钮，并回答弹出的消息框与文件对话框。
	/// </summary>
	internal class FormDriver : IDisposable
	{
		/// <summary>
		/// Private instance members only: the form's controls, its fields and its handlers.
		/// </summary>
		private const BindingFlags IKARI_PRIVATE = BindingFlags.Instance | BindingFlags.NonPublic;

		public frmMain iForm;

		public FormDriver()
		{
			iForm = new frmMain();
			iForm.Show();
			Application.DoEvents();
		}

		// 取得窗体的私有控件或字段...
		public T Get<T>(string name)
		{
			return (T)typeof(frmMain).GetField(name, IKARI_PRIVATE).GetValue(iForm);
		}

		// 调用窗体的事件响应方法，如 btAddChap_Click...
		public void Call(string handler)
		{
			// Handlers are invoked with the form as sender and EventArgs.Empty, as a click would
			// supply.
			typeof(frmMain).GetMethod(handler, IKARI_PRIVATE).Invoke(iForm, new object[] {iForm, EventArgs.Empty});
			Application.DoEvents();
		}

		// 切换页面...
		public void SelectTab(int index)
		{
			Get<TabControl>("tabs").SelectedIndex = index;
			Application.DoEvents();
		}

		// 添加一个目录...
		public void AddChapter(string title)
		{
			Get<TextBox>("tbCurrChapStr").Text = title;
			Call("btAddChap_Click");
		}

		// 像程序自己那样在编辑框中放入内容并标记为已改动...
		public void Type(string text)
		{
			TextBox tbText = Get<TextBox>("tbText");
			tbText.Text = text;
			// Setting Text from code clears Modified, so it is set back to true before calling the
			// change handler.
			tbText.Modified = true;
			Call("tbText_TextChanged");
		}

		// 执行 action，期间弹出的对话框由定时器点击文字为 button 的按钮，返回各对话框的内容...
		public List<string> Answering(string button, Action action)
		{
			return Answering(new string[] {button}, action);
		}

		// 依次以 buttons 回答各对话框，最后一个用于其后所有对话框...
		public List<string> Answering(string[] buttons, Action action)
		{
			List<string> texts = new List<string>();
			// A Forms timer ticks on the UI thread. The modal loop of a dialog opened inside
			// action keeps processing its ticks.
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				foreach (Form f in Application.OpenForms)
				{
					if (f == iForm)
					{
						continue;
					}
					foreach (Control c in f.Controls)
					{
						// The button is picked by answer count. With {"Open","OK","Cancel"}, the
						// first dialog gets Open, the second OK, and every later one Cancel.
						if (c is Button && c.Text == buttons[Math.Min(texts.Count, buttons.Length - 1)])
						{
							// 消息框记下其内容，文件对话框记下其标题...
							FieldInfo text = f.GetType().GetField("msgbox_text", IKARI_PRIVATE);
							// Message boxes yield their private msgbox_text; other forms yield
							// their caption.
							texts.Add(text == null ? f.Text : (string)text.GetValue(f));
							((Button)c).PerformClick();
							// Only one button is pressed per tick, so each dialog is counted once.
							return;
						}
					}
				}
			};
			timer.Start();
			try
			{
				action();
				Application.DoEvents();
			}
			finally
			{
				// Disposing stops the timer, so no later dialog is answered.
				timer.Dispose();
			}
			return texts;
		}

		public void Dispose()
		{
			iForm.Dispose();
		}
	}
}
