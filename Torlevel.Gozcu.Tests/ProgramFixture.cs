using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using Torlevel.Gozcu;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Torlevel.Gozcu.Tests
{
	/// <summary>
	/// Every test starts from fresh copies of the shipped data files, with the program's strings
	/// joined to Common.Resource (the runner, not the program, is the entry assembly here).
	/// </summary>
	public abstract class ProgramTest
	{
		public static readonly string ProgramFolder = Path.GetDirectoryName(typeof(PasswordControl).Assembly.Location);
		static readonly string ShippedData = Path.GetFullPath(Path.Combine(ProgramFolder, "..", "..", "Torlevel.Gozcu", "data"));

		protected ProgramTest()
		{
			// Windows an earlier test left open would take part in this test's Application.Exit.
			foreach (Form form in new List<Form>(Application.OpenForms.Cast<Form>()))
				form.Dispose();
			typeof(Torlevel.Gozcu.Common.Resource).GetField("manager", BindingFlags.NonPublic | BindingFlags.Static)
				.SetValue(null, new ResourceManager("Torlevel.Gozcu.Resources.GozcuResources", typeof(PasswordControl).Assembly));
			foreach (string file in Directory.GetFiles(ShippedData))
				File.Copy(file, Path.Combine(ProgramFolder, Path.GetFileName(file)), true);
			File.Delete(Path.Combine(ProgramFolder, "Torlevel.mdb"));
		}

		/// <summary>
		/// Builds the password form and loads it as the program's start does.
		/// </summary>
		public static PasswordControl StartPasswordControl()
		{
			PasswordControl control = new PasswordControl();
			Call(control, "PasswordControl_Load", control, EventArgs.Empty);
			return control;
		}

		public static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(owner);
		}

		public static object Call(object owner, string name, params object[] args)
		{
			return owner.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).Invoke(owner, args);
		}

		/// <summary>
		/// Raises the button's Click as a press does, also on a window the test keeps hidden.
		/// </summary>
		public static void Click(object owner, string button)
		{
			typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Field<Button>(owner, button), new object[] { EventArgs.Empty });
		}
	}

	/// <summary>
	/// Answers the modal windows a job opens, in order: a message box with the given result, or a
	/// form of a given type with an action. The texts of the message boxes are kept.
	/// </summary>
	public class Dialogs : IDisposable
	{
		readonly Queue<Func<Form, bool>> answers = new Queue<Func<Form, bool>>();
		readonly Timer timer = new Timer();
		public readonly List<string> Messages = new List<string>();

		public Dialogs()
		{
			timer.Interval = 100;
			timer.Tick += delegate
			{
				foreach (Form form in Application.OpenForms)
				{
					if (answers.Count > 0 && form.Visible && answers.Peek()(form))
					{
						answers.Dequeue();
						return;
					}
				}
			};
			timer.Start();
		}

		public Dialogs Answer(DialogResult result)
		{
			answers.Enqueue(delegate(Form form)
			{
				if (form.GetType().Name != "MessageBoxForm") return false;
				Messages.Add((string)form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form));
				form.DialogResult = result;
				return true;
			});
			return this;
		}

		public Dialogs On<T>(Action<T> action) where T : Form
		{
			answers.Enqueue(delegate(Form form)
			{
				if (!(form is T)) return false;
				// Run after the tick returns, so a message box the action opens gets its own turn.
				form.BeginInvoke((MethodInvoker)delegate { action((T)form); });
				return true;
			});
			return this;
		}

		public int Pending
		{
			get { return answers.Count; }
		}

		public void Dispose()
		{
			timer.Dispose();
		}
	}
}
