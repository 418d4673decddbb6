// Stand-in for the ButtonControl library (outside code): an image button, written from
// InterpretingControl's calls.
namespace ButtonControl
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	public enum EventTypeButton
	{
		NONE,
		DOWN,
		UP,
		CLICK
	}

	public enum ButtonProperty
	{
		EnableDefaultHoverState
	}

	public class MyEventArgs : EventArgs
	{
		public MyEventArgs(EventTypeButton e)
		{
			this.Event = e;
		}

		public EventTypeButton Event { get; private set; }
	}

	public class MyMouseEventArgs : MyEventArgs
	{
		public MyMouseEventArgs(EventTypeButton e)
			: base(e)
		{
		}
	}

	public delegate void MyEventHandler(object sender, MyEventArgs e);

	public delegate void MyMouseEventHandler(object sender, MyMouseEventArgs e);

	/// <summary>
	/// A control drawn with one of four images (normal, hover, click, unclickable), and its text.
	/// </summary>
	public abstract class ImageButton : Control
	{
		private Image[] images_ = new Image[8];
		private bool hover_;

		public string ButtonText
		{
			get { return this.Text; }
			set { this.Text = value; this.Invalidate(); }
		}

		/// <summary>
		/// Where the four images to draw from start.
		/// </summary>
		protected abstract int FirstImage { get; }

		protected abstract bool Pressed { get; }

		protected bool HoverEnabled { get; set; }

		protected void SetImageList(Image[] images)
		{
			this.images_ = images;
			this.Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Image image = this.images_[this.FirstImage
				+ (!this.Enabled ? 3 : this.Pressed ? 2 : this.hover_ && this.HoverEnabled ? 1 : 0)];
			if (image != null)
			{
				e.Graphics.DrawImage(image, this.ClientRectangle);
			}
			TextRenderer.DrawText(e.Graphics, this.ButtonText, this.Font, this.ClientRectangle, this.ForeColor);
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged(e);
			this.Invalidate();
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
			this.hover_ = true;
			this.Invalidate();
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			this.hover_ = false;
			this.Invalidate();
		}
	}

	/// <summary>
	/// A button drawn with an image for each state.
	/// </summary>
	public class Button : ImageButton
	{
		private readonly ToolTip toolTip_ = new ToolTip();
		private EventTypeButton state_;

		public event MyEventHandler EventButton;

		public event MyMouseEventHandler EventMouse;

		public Image ButtonImage { get; set; }

		public Color ColorizeWith { get; set; }

		public string Tooltip
		{
			get { return this.toolTip_.GetToolTip(this); }
			set { this.toolTip_.SetToolTip(this, value); }
		}

		/// <summary>
		/// DOWN while the button is held, else NONE.
		/// </summary>
		public EventTypeButton State
		{
			get { return this.state_; }
			set { this.state_ = value; this.Invalidate(); }
		}

		protected override int FirstImage
		{
			get { return 0; }
		}

		protected override bool Pressed
		{
			get { return this.state_ == EventTypeButton.DOWN; }
		}

		public void SetImages(Image[] images)
		{
			this.SetImageList(images);
		}

		public void SetProperty(ButtonProperty property, bool value)
		{
			this.HoverEnabled = value;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			this.State = EventTypeButton.DOWN;
			this.EventMouse?.Invoke(this, new MyMouseEventArgs(EventTypeButton.DOWN));
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			this.EventMouse?.Invoke(this, new MyMouseEventArgs(EventTypeButton.UP));
			this.State = EventTypeButton.NONE;
			if (this.ClientRectangle.Contains(e.Location))
			{
				this.EventButton?.Invoke(this, new MyEventArgs(EventTypeButton.CLICK));
			}
		}
	}
}
