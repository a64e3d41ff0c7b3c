/*
 * Working replacement for the Transitions animation library (not served by any registry here).
 * run() moves each added int, float or double property from its current value to its destination
 * over the transition's time, speeding up as it goes, on a WinForms timer of the calling thread;
 * it sets the exact destinations at the end and then raises TransitionCompletedEvent once.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;

namespace Transitions
{
	public interface ITransitionType
	{
		/// <summary>
		/// The share of the distance covered once the given share of the time has passed.
		/// </summary>
		double GetProgress(double elapsedShare);

		int Milliseconds { get; }
	}

	/// <summary>
	/// Starts at rest and speeds up at a constant rate: the distance grows with the square of the time.
	/// </summary>
	public class TransitionType_Acceleration : ITransitionType
	{
		public TransitionType_Acceleration(int milliseconds)
		{
			Milliseconds = milliseconds;
		}

		public int Milliseconds { get; private set; }

		public double GetProgress(double elapsedShare)
		{
			return elapsedShare * elapsedShare;
		}
	}

	public class Transition
	{
		public class Args : EventArgs { }

		private class Animated
		{
			public object Target;
			public PropertyInfo Property;
			public double Start;
			public double Destination;
		}

		private readonly ITransitionType _type;
		private readonly List<Animated> _properties = new List<Animated>();
		private readonly Stopwatch _clock = new Stopwatch();
		private Timer _timer;

		public Transition(ITransitionType transitionType)
		{
			_type = transitionType;
		}

		public event EventHandler<Args> TransitionCompletedEvent;

		public void add(object target, string propertyName, object destinationValue)
		{
			PropertyInfo property = target.GetType().GetProperty(propertyName);
			if (property == null || (property.PropertyType != typeof(int) && property.PropertyType != typeof(float) && property.PropertyType != typeof(double)))
			{
				throw new ArgumentException(string.Format("{0} is not an int, float or double property", propertyName));
			}
			_properties.Add(new Animated { Target = target, Property = property, Destination = Convert.ToDouble(destinationValue) });
		}

		public void run()
		{
			foreach (Animated animated in _properties)
			{
				animated.Start = Convert.ToDouble(animated.Property.GetValue(animated.Target, null));
			}
			_timer = new Timer { Interval = 15 };
			_timer.Tick += OnTick;
			_clock.Start();
			_timer.Start();
		}

		private void OnTick(object sender, EventArgs e)
		{
			double share = Math.Min(1.0, _clock.ElapsedMilliseconds / (double)Math.Max(1, _type.Milliseconds));
			double progress = share >= 1.0 ? 1.0 : _type.GetProgress(share);

			foreach (Animated animated in _properties)
			{
				double value = animated.Start + (animated.Destination - animated.Start) * progress;
				SetValue(animated, share >= 1.0 ? animated.Destination : value);
			}

			if (share >= 1.0)
			{
				_timer.Stop();
				_timer.Dispose();
				if (TransitionCompletedEvent != null)
				{
					TransitionCompletedEvent(this, new Args());
				}
			}
		}

		private static void SetValue(Animated animated, double value)
		{
			Type type = animated.Property.PropertyType;
			object converted = type == typeof(int) ? (object)(int)Math.Round(value) : type == typeof(float) ? (object)(float)value : value;
			animated.Property.SetValue(animated.Target, converted, null);
		}
	}
}
