/*
 * Places the ghost cube's pending cube through machineBuilder when the launcher fires. The launch
 * tween and firing sound run only if placement returns an object.
 */
using UnityEngine;

namespace Mothership
{
    public class MirrorCubeLauncher : CubeLauncher
    {
        protected override void ActuallyFireCubeLauncher()
        {
            var newObj = machineBuilder.TryPlaceCube(_ghostCube.gridPos, _ghostCube.adjacentGridPos, _ghostCube.cubeUp, _ghostCube.currentCube, _ghostCube.rotation, _ghostCube.cubeCaster);
            if (newObj != null)
            {
                AddCubeLaunchTweener(newObj);
                PlayCubeFiredAudio();
            }
        }
    }
}
