/*
 * Decides once, in Awake, whether this object belongs in the current game mode. When none of the
 * three inspector flags matches the mode, it deactivates its GameObject. It then removes itself,
 * so the check never runs again.
 */
using UnityEngine;

namespace CustomClasses.GameModeUtils
{
    internal class GamemodeObjectToggle : MonoBehaviour
    {
        [SerializeField]
        private bool _availableInBoss = true;
        [SerializeField]
        private bool _availableInClassic = true;
        [SerializeField]
        private bool _availableInBattleArena = true;

        private void Awake()
        {
            var gamemodeType = WorldSwitching.GetGameModeType();
            // Singleplayer is treated as ClassicMode whatever mode is reported.
            if (WorldSwitching.IsSingleplayer())
            {
                gamemodeType = GameModeType.ClassicMode;
            }

            // The boss flag covers classic-style modes except ClassicMode itself, which the boss
            // flag never matches; the arena flag covers battle-arena-style modes.
            var available = (_availableInBoss
                             && GameModeUtil.IsClassicStyle(gamemodeType)
                             && (gamemodeType != GameModeType.ClassicMode))
                            || (_availableInClassic && (gamemodeType == GameModeType.ClassicMode))
                            || (_availableInBattleArena && GameModeUtil.IsBattleArenaStyle(gamemodeType));

            if (!available)
            {
                this.gameObject.SetActive(false);
            }

            Destroy(this);
        }
    }
}
