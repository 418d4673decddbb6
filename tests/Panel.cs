// WinForms under Mono: the tests run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace InterpretingControl.Tests
{
	using System;
	using System.Diagnostics;
	using System.IO;
	using System.Reflection;
	using System.Threading;
	using System.Windows.Forms;
	using InterpretingControlExample;

	/// <summary>
	/// Reaches the panel's controls as a user would: reads them, presses them, pumps the messages.
	/// </summary>
	internal static class Panel
	{
		/// <summary>
		/// The example's lab, with the panel enabled.
		/// </summary>
		public static Lab Enabled(Role role)
		{
			Lab lab = new Lab(role);
			lab.View.SetCommand(CommandType.Enable);
			// Lets the queued window messages run, so the panel has taken the command before the
			// test reads it.
			Pump();
			return lab;
		}

		/// <summary>
		/// A private field of the owner or of its base types.
		/// </summary>
		public static T Get<T>(object owner, string field)
		{
			Type type = owner.GetType();
			// GetField with NonPublic finds no private field declared on a base type (images_ is
			// declared on ImageButton), so the loop walks up; a field found nowhere ends with a
			// null type and throws.
			while (type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic) == null)
			{
				type = type.BaseType;
			}
			return (T)type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
		}

		public static string Text(STSView view, string control)
		{
			Pump();
			return Get<Control>(view, control).Text;
		}

		public static string Tooltip(STSView view, string button)
		{
			Pump();
			return Get<ButtonControl.Button>(view, button).Tooltip;
		}

		public static bool Visible(STSView view, string control)
		{
			Pump();
			return Get<Control>(view, control).Visible;
		}

		/// <summary>
		/// Presses the button with the mouse and releases it over the button after the given time.
		/// </summary>
		public static void Press(STSView view, string button, int milliseconds = 0)
		{
			Mouse(view, button, "OnMouseDown");
			// Pumps while held, so a hold of 1200 ms reaches the panel's timing of the press, and
			// 300 ms does not.
			Wait(milliseconds);
			Mouse(view, button, "OnMouseUp");
		}

		/// <summary>
		/// What the audio server and the player print while the action runs.
		/// </summary>
		public static string Printed(Action action)
		{
			// Restored in finally, so a failing action does not leave Console.Out captured for the
			// tests that follow.
			TextWriter console = Console.Out;
			StringWriter printed = new StringWriter();
			Console.SetOut(printed);
			try
			{
				action();
			}
			finally
			{
				Console.SetOut(console);
			}
			return printed.ToString();
		}

		public static void Wait(int milliseconds)
		{
			Stopwatch watch = Stopwatch.StartNew();
			// Pumps at least once, even for 0 ms.
			do
			{
				Pump();
				Thread.Sleep(10);
			}
			while (watch.ElapsedMilliseconds < milliseconds);
		}

		public static void Pump()
		{
			Application.DoEvents();
		}

		/// <summary>
		/// Hands the button a mouse event over it ("OnMouseDown" or "OnMouseUp").
		/// </summary>
		public static void Mouse(STSView view, string button, string handler)
		{
			Control control = Get<Control>(view, button);
			control.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic)
				.Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0) });
			Pump();
		}
	}
}
