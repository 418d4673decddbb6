namespace InterpretingControlExample
{
	using System;
	using System.Windows.Forms;
	using InterpretingControl;

	/// <summary>
	/// Example host of the interpreting panel: InterpretingControlExample.exe [Delegate|Interpreter|Observer]
	/// </summary>
	public static class Program
	{
		[STAThread]
		public static void Main(string[] args)
		{
			Role role = args.Length > 0 ? (Role)Enum.Parse(typeof(Role), args[0], true) : Role.Delegate;
			Lab lab = new Lab(role);
			lab.View.SetCommand(CommandType.Enable);
			Application.Run(lab.Form);
		}
	}
}
