// Stand-in for Rewired, which no registry serves: the host presses an action, and the player's
// button reads down for the next frame only.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        public static readonly PlayerHelper players = new PlayerHelper();

        public class PlayerHelper
        {
            private readonly Dictionary<string, Player> byName = new Dictionary<string, Player>();

            public Player GetPlayer(string name) => byName.TryGetValue(name, out Player player) ? player : byName[name] = new Player();
        }
    }

    public class Player
    {
        private readonly Dictionary<string, int> downFrame = new Dictionary<string, int>();

        /// <summary>
        /// The host's side: the action reads down during the next frame.
        /// </summary>
        public void Press(string action) => downFrame[action] = Time.frameCount + 1;

        public bool GetButtonDown(string action) => downFrame.TryGetValue(action, out int frame) && frame == Time.frameCount;
    }
}
