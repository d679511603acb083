namespace ControlBase
{
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;
	using Base;

	[System.Runtime.InteropServices.ComVisible(false)]
	public class MCTimer : Component
	{
		private IContainer components;
		private Base.Drawing.TimerObject timer1;
		
		private DateTime alarm = DateTime.MaxValue;
		public DateTime Alarm
		{
			get {return alarm;}
			set {alarm = value;}
		}
		/// <summary>
		/// There are up to four named alarms. The same index links a name to its flag and wait
		/// time.
		/// </summary>
		private string[] alarms = new string[4];
		private bool[] flags = new bool[4];
		private double[] wait = new double[4];
		private int current = 0;

		public MCTimer()
		{
			// This call is required by the Windows.Forms Designer.
			this.InitializeComponent();
		}

		public MCTimer(IContainer container)
		{
			// Add this component to the container.
			container.Add(this);
			this.InitializeComponent();
		}
		
		public void SetAlarm(string name, double minutes)
		{
			int i;

			int found = -1;

			// Reuses the slot of an existing name, otherwise takes the first empty slot. A fifth
			// distinct name throws.
			for (i = 0; i < alarms.Length; i++)
			{
				if (string.IsNullOrEmpty(this.alarms[i])) // found empty slot
				{
					found = i;
					break;
				}

				if (this.alarms[i] == name)
				{
					found = i;
					break;
				}
			}

			if (found == -1)
			{
				throw new Exception("Bad Timer");	
			}

			this.alarms[found]	= name;
			this.flags[found]	= true;
			this.wait[found]	= minutes;
			this.current = found;

			// Set to Now first because DelayAlarm only moves an alarm below MaxValue. Once an
			// alarm has fired it stays at MaxValue.
			alarm = DateTime.Now;

			this.DelayAlarm(minutes);
			// The alarm time is only compared on each tick, so with a 5000 ms interval it can fire
			// up to about five seconds after it is due.
			this.timer1.SetInterval(5000);
		}

		public DateTime DelayAlarm(double minutes)
		{
			// With no alarm pending (MaxValue) this changes nothing and returns MaxValue.
			if (alarm < DateTime.MaxValue)
			{
				alarm = DateTime.Now;
				alarm = alarm.AddMinutes(minutes);
			}

			return alarm;
		}

		public event AlarmSoundedEventHandler AlarmSounded;
		private void timer_Tick(object sender, EventArgs e)
		{
			TimeSpan t = DateTime.Now - alarm;

			if (t.TotalSeconds >= 0)
			{
				DateTime ay = alarm;

				// Reset to MaxValue so each pending alarm fires only once.
				alarm = DateTime.MaxValue;

				if (AlarmSounded != null)
				{
					// The event carries the name of the alarm that was last set.
					AlarmSounded(this, new AlarmSoundedEventArgs(ay, alarms[current]));
				}
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.timer1 = Base.Platform.GetTimerObject(components);
			this.timer1.Tick += new System.EventHandler(this.timer_Tick);
		}
		#endregion
	}
}
