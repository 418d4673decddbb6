// WinForms under Mono: the tests run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace InterpretingControl.Tests
{
	using System;
	using System.Reflection;
	using System.Windows.Forms;

	/// <summary>
	/// Reaches the panel's controls as a user would: reads them, presses them, pumps the messages.
	/// </summary>
	internal static class Panel
	{
		/// <summary>
		/// A private field of the owner or of its base types.
		/// </summary>
		public static T Get<T>(object owner, string field)
		{
			Type type = owner.GetType();
			while (type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic) == null)
			{
				type = type.BaseType;
			}
			return (T)type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
		}

		public static string Text(STSView view, string label)
		{
			Pump();
			return Get<Control>(view, label).Text;
		}

		/// <summary>
		/// Presses the button with the mouse and, unless held, releases it over the button.
		/// </summary>
		public static void Press(STSView view, string button, bool release = true)
		{
			Mouse(Get<Control>(view, button), "OnMouseDown");
			if (release)
			{
				Release(view, button);
			}
			Pump();
		}

		public static void Release(STSView view, string button)
		{
			Mouse(Get<Control>(view, button), "OnMouseUp");
			Pump();
		}

		public static void Pump()
		{
			Application.DoEvents();
		}

		private static void Mouse(Control control, string handler)
		{
			control.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic)
				.Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0) });
		}
	}
}
