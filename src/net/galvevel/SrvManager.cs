/*
 * Keeps the server's player list and returns a player's IpPort by profile Id, or an empty string
 * when none matches.
 */
using System.Collections.Generic;
using UnityEngine;

namespace net.galvevel
{
	public class SrvManager
	{
		// SIngleton
		public static SrvManager Instance;

        public List<SrvPlayer> list_players = new List<SrvPlayer>();


		public string GetIpPort(int userId)
		{
			SrvPlayer p = list_players.Find(x => x.profile.Id == userId);
			return p == null ? "" : p.IpPort;
		}

	}
}
