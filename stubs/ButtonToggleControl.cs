// Stand-in for the ButtonToggleControl library (outside code): a two-state image button, written
// from InterpretingControl's calls.
namespace ButtonToggleControl
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	public enum EventTypeButton
	{
		LEFT,
		RIGHT
	}

	public class MyEventArgs : EventArgs
	{
		public MyEventArgs(EventTypeButton e)
		{
			this.Event = e;
		}

		public EventTypeButton Event { get; private set; }
	}

	public delegate void MyEventHandler(object sender, MyEventArgs e);

	/// <summary>
	/// A button that a click flips between LeftUp and RightDown.
	/// </summary>
	public class ToggleButton : ButtonControl.ImageButton
	{
		private ToggleState state_;
		private bool pressed_;

		public ToggleButton()
		{
			this.HoverEnabled = true;
		}

		public enum ToggleState
		{
			LeftUp,
			RightDown
		}

		/// <summary>
		/// Raised by a click: LEFT when the button becomes LeftUp, RIGHT when it becomes RightDown.
		/// </summary>
		public event MyEventHandler EventButton;

		/// <summary>
		/// Set in code, the state is only drawn; no event is raised.
		/// </summary>
		public ToggleState State
		{
			get { return this.state_; }
			set { this.state_ = value; this.Invalidate(); }
		}

		protected override int FirstImage
		{
			get { return this.state_ == ToggleState.RightDown ? 4 : 0; }
		}

		protected override bool Pressed
		{
			get { return this.pressed_; }
		}

		/// <summary>
		/// Normal, hover, click and unclickable images for LeftUp, then the same four for RightDown.
		/// </summary>
		public void SetButtonImage(Image[] images)
		{
			this.SetImageList(images);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			this.pressed_ = true;
			this.Invalidate();
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			this.pressed_ = false;
			this.Invalidate();
			if (this.ClientRectangle.Contains(e.Location))
			{
				this.State = this.state_ == ToggleState.LeftUp ? ToggleState.RightDown : ToggleState.LeftUp;
				this.EventButton?.Invoke(this, new MyEventArgs(
					this.state_ == ToggleState.LeftUp ? EventTypeButton.LEFT : EventTypeButton.RIGHT));
			}
		}
	}
}
