// Stand-in for Rewired (input): ReInput.players.GetPlayer(id) and Player, whose buttons and axes the host sets. Plain, no devices.
using System.Collections.Generic;

namespace Rewired
{
    public static class ReInput
    {
        private static readonly Dictionary<int, Player> playersById = new Dictionary<int, Player>();
        private static readonly PlayerHelper helper = new PlayerHelper();

        public static PlayerHelper players => helper;

        public sealed class PlayerHelper
        {
            // The same Player for an id for the whole run (until Reset).
            public Player GetPlayer(int playerId)
            {
                if (!playersById.TryGetValue(playerId, out Player player))
                {
                    player = new Player();
                    playersById[playerId] = player;
                }
                return player;
            }
        }

        // End of a frame (EngineHost calls it): the buttons' states become the "previous" ones.
        public static void EndFrame()
        {
            foreach (Player player in playersById.Values)
            {
                player.LatchButtons();
            }
        }

        // Every player forgotten (EngineHost.Reset calls it).
        public static void Reset()
        {
            playersById.Clear();
        }
    }

    public class Player
    {
        private readonly Dictionary<string, bool> buttons = new Dictionary<string, bool>();
        private readonly Dictionary<string, bool> previousButtons = new Dictionary<string, bool>();
        private readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        // The last SetVibration call (the host reads it).
        public float vibrationLevel;

        // Game side.

        public bool GetButton(string actionName)
        {
            return buttons.TryGetValue(actionName, out bool down) && down;
        }

        // True only in the frame the button went down.
        public bool GetButtonDown(string actionName)
        {
            return GetButton(actionName) && !WasDown(actionName);
        }

        public bool GetAnyButtonDown()
        {
            foreach (KeyValuePair<string, bool> button in buttons)
            {
                if (button.Value && !WasDown(button.Key))
                {
                    return true;
                }
            }
            return false;
        }

        public float GetAxis(string actionName)
        {
            return axes.TryGetValue(actionName, out float value) ? value : 0f;
        }

        public void SetVibration(int motorIndex, float motorLevel, float duration)
        {
            vibrationLevel = motorLevel;
        }

        // Host side.

        public void SetButton(string actionName, bool down)
        {
            buttons[actionName] = down;
        }

        public void SetAxis(string actionName, float value)
        {
            axes[actionName] = value;
        }

        internal void LatchButtons()
        {
            previousButtons.Clear();
            foreach (KeyValuePair<string, bool> button in buttons)
            {
                previousButtons[button.Key] = button.Value;
            }
        }

        private bool WasDown(string actionName)
        {
            return previousButtons.TryGetValue(actionName, out bool down) && down;
        }
    }
}
