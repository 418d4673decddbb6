namespace InterpretingControl.Tests
{
	using System.Drawing;
	using System.Linq;
	using InterpretingControlExample;
	using Xunit;

	public class STSViewTests
	{
		[Fact]
		public void CreatedWithEveryImageAndDisabled()
		{
			using (STSView view = new STSView())
			{
				Assert.Equal(MainState.Disabled, view.ActivityState);
				foreach (string button in new[] { "buttonPrevInterpreter_", "buttonNextInterpreter_", "buttonPreset0",
					"buttonPreset1", "buttonPreset2", "buttonPreset3", "buttonMute_", "toggleCaptionOrInterpretation_" })
				{
					Assert.All(Panel.Get<Image[]>(Panel.Get<object>(view, button), "images_"), Assert.NotNull);
				}
			}
		}

		[Fact]
		public void DelegatePrevMovesToChannelOne()
		{
			Lab lab = new Lab(Role.Delegate);
			using (lab.Form)
			{
				lab.View.SetCommand(CommandType.Enable);
				Panel.Press(lab.View, "buttonPrevInterpreter_");

				Assert.Equal("Channel: 01", Panel.Text(lab.View, "labelPresetIdData_"));
				Assert.Equal("Anna (French)", Panel.Text(lab.View, "labelPresetIdLabel_"));
				Assert.Contains("ellen -> anna-booth", lab.Stm.AudioOperationsInterface.Table.Keys);
			}
		}
	}
}
