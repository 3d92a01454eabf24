// Stand-in for the Unity engine: the player on the social service; never authenticated.
using System;

namespace UnityEngine
{
	public class LocalUser
	{
		public bool authenticated
		{
			get { return false; }
		}

		public void Authenticate(Action<bool, string> callback)
		{
			if (callback != null)
			{
				callback(false, "No social platform.");
			}
		}
	}
}
