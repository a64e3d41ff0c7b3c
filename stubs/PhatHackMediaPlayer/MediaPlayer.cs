/*
 * Stand-in for the licensed audio player (namespace VorTechS.PhatHack_Media_Player), which no
 * registry serves. Its licence can't be checked here, so the check stays in force: Initialise
 * always refuses the licence, and the player never plays. No key is made or accepted.
 */
using System;

namespace VorTechS.PhatHack_Media_Player
{
	public class MediaPlayer
	{
		public enum Repeat_Mode
		{
			OFF,
			ONE,
			ALL
		}

		private bool _initialised = false;

		public MediaPlayer(string licensee, string licenceKey, string[] files, int index) { }

		public void Initialise()
		{
			throw new UnauthorizedAccessException("The media player licence could not be validated.");
		}

		public void RepeatMode(Repeat_Mode mode, bool shuffle)
		{
			CheckInitialised();
		}

		public void StartPlaying(int index)
		{
			CheckInitialised();
		}

		/// <summary>
		/// Nothing plays before Initialise succeeds, so there is nothing to stop.
		/// </summary>
		public void StopPlaying(bool release) { }

		private void CheckInitialised()
		{
			if (!_initialised)
			{
				throw new InvalidOperationException("The media player is not initialised.");
			}
		}
	}
}
