/*
 * Supplies console hints. GetRandomTip picks one tip and returns its index, which Main passes to
 * GetHeader to build the "[n/total]" heading. Both methods build their result in one shared static
 * StringBuilder that is cleared at the start of each call. The returned strings are therefore
 * separate, but the two methods must not run at the same time on different threads.
 */
using System;
using System.Linq;
using System.Text;

namespace RC15_Patcher
{
    static class GameTips
    {
        private static readonly Random RNG = new Random();
        private static readonly string _Prefix = "Game Hint ";

        /// <summary>
        /// Shared by both methods; setting Length to 0 empties it before each use.
        /// </summary>
        private static readonly StringBuilder _Sb = new StringBuilder();

        /// <summary>
        /// The header total is this array's length, so adding or removing a tip changes it. The
        /// bracketed category tag is part of the text that is shown.
        /// </summary>
        private static readonly string[] _Tips =
        {
            "[Gameplay] Press Q (default bind) to spot the enemy you're aiming at for you and your team",
            "[Gameplay] While attacking Fusion Towers or Protonium Reactors, shoot at the crystals directly connected to the structure for faster capturing",
            "[Gameplay] Plasmas and SMGs deal additional damage to an Electroplate's Shield",
            "[Gameplay] Your pilot seat is indestructible, but the two blocks under it are not",
            "[Gameplay] If the pilot seat is hit, the damage is redirected to a random cube on your Robot",
            "[Gameplay] A cube's Healrate stat is a multiplier to how fast it is healed by the Fusion Shield or Nanotech Disruptors",
            "[Gameplay] A Plasma Launcher's damage does not overclock, the reload speed and splash radius overclock instead",
            "[Gameplay] Armored Helium does not decrease your mass, it creates upwards lift (and also drag)",
            "[Gameplay] Mega Hovers provide additional hovering height (Compatible with T10 hovers)",
            "[Gameplay] Your Robot is destroyed when the two blocks under the seat OR all functional parts are destroyed!",
            "[Gameplay] You can reload Rail Cannons by pressing R. It's usually faster, but make sure it's safe to do so",
            "[Gameplay] You cannot attack the enemy if you loose all your weapons",
            "[Gameplay] SMGs, Plasmas, Rails and Nanos all have a nominal count of 6. More weapons will only contribute to redundancy",
            "[Gameplay] Active Helium Cubes are controllable helium cubes. Hold Space to create upward lift",
            "[Gameplay] Nanotech Disruptors will heal cubes closest to the aim point first when aiming manually. Auto aim will instead heal random cubes",
            "[Gameplay] Enable Smart Aim when playing a Nano Disruptor robot. Your Nanos will automatically target nearby allies who are damaged",
            "[Gameplay] Some blocks such as Mega Wheels, Mega Hovers, all Walker Legs, or all Tank Tracks take reduced damage the higher your Overclock level is",

            "[Currency] Galaxy Cash is free and you earn it in battles. You receive the most GC from Battle Arena matches",

            "[Building] Try not to attach multiple functional cubes to the same chassis cube. Damage propagation might destroy all connected cubes at once!",
            "[Building] Middle-click on your Mouse or press F to pick the cube you're looking at",
            "[Building] Press X (default bind) to enable Mirror mode. Use [ and ] to move the mirror line",
            "[Building] You can use your Arrow keys, Comma and Dot to nudge your Robot around",
            "[Building] Switch into Paint mode by pressing 'Back Quote' (the tilde, right above TAB) to paint Chassis cubes",
            "[Building] While in Paint Mode, hold Left Control (default bind) to bucket fill all cubes of the same colour as the cube you're aiming at",
            "[Building] Press Z (default bind) to Undo your last actions. You can undo up to 2 048 actions!",
            "[Building] Press M (default bind) to show/hide your robot's Center of Mass",

            "[Misc] Everyone gets premium time on weekends!",
            "[Misc] You can edit additional game options inside the Config.xml file",
            "[Misc] Press F2 (default bind) to take a Screenshot. It will be saved in 'robocraft15/Screenshots'",
            "[Misc] Press End (default bind) to hide the HUD",
        };

        public static string GetHeader(int idx)
        {
            _Sb.Length = 0;
            // Converts the zero-based index to a one-based position; with the 30 tips here, idx 4
            // gives "Game Hint [5/30]:".
            idx++;
            _Sb.Append(_Prefix).Append("[").Append(idx.ToString()).Append("/").Append(_Tips.Length.ToString()).Append("]:");
            return _Sb.ToString();
        }
        public static string GetRandomTip(out int idx)
        {
            var len = _Tips.Length;
            // RNG.Next(len * 32) returns 0 to len*32-1, and casting Ticks to int keeps only its
            // low 32 bits, so the sum can be negative. The next two lines negate a negative sum
            // and reduce it by the tip count; for example, -47 becomes 47, and 47 % 30 = 17.
            idx = RNG.Next(len * 32) + (int)System.DateTime.Now.Ticks;
            if (idx < 0) idx = -idx;
            idx = idx % len;

            var part = _Tips[idx];

            _Sb.Length = 0;
            _Sb.Append(part);
            // Adds a period only when the tip lacks a closing ".", "!" or "?". The End-key tip
            // gains one, while the Undo tip, which ends in "!", stays as it is.
            if (!part.EndsWith(".") && !part.EndsWith("!") && !part.EndsWith("?"))
                _Sb.Append(".");

            return _Sb.ToString();
        }
    }
}
