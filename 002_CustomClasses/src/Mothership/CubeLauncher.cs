using System.Collections;
using Framework.ES;
using Svelto.IoC;
using UnityEngine;

namespace Mothership
{
    /// <summary>
    /// The editor avatar's cube gun: firing places the selected cube where the ghost cube shows it
    /// and, with mirror mode on, its mirror image too. A placed cube grows in from nothing. In paint
    /// mode the gun paints (CubePaintTool) and places nothing.
    /// </summary>
    public class CubeLauncher : MonoBehaviour, IHandleCharacterInput
    {
        public float launchTweenTime = 0.15f;

        [Inject(true)] internal IMachineBuilder machineBuilder { get; set; }
        [Inject(true)] internal GhostCubeController _ghostCube { get; set; }
        [Inject(true)] internal MirrorMode mirrorMode { get; set; }
        [Inject(true)] internal CustomClasses.Mothership.PaintMode paintMode { get; set; }

        bool _fireHeld;

        public void HandleCharacterInput(InputCharacterData data)
        {
            bool fire = data[CharacterInputAxis.FIRE_1] > 0f;
            if (enabled && fire && !_fireHeld && !paintMode.PaintModeEnabled)
                ActuallyFireCubeLauncher();
            _fireHeld = fire;
        }

        protected virtual void ActuallyFireCubeLauncher()
        {
            var newObj = machineBuilder.TryPlaceCube(_ghostCube.gridPos, _ghostCube.adjacentGridPos, _ghostCube.cubeUp, _ghostCube.currentCube, _ghostCube.rotation, _ghostCube.cubeCaster);
            if (newObj == null)
                return;

            AddCubeLaunchTweener(newObj);
            PlayCubeFiredAudio();

            if (!mirrorMode.IsEnabled)
                return;

            var mirroredPos = _ghostCube.gridPos;
            mirroredPos.x = (byte)mirrorMode.GetMirroredX(mirroredPos.x);
            var mirroredAdjacent = _ghostCube.adjacentGridPos;
            mirroredAdjacent.x = (byte)mirrorMode.GetMirroredX(mirroredAdjacent.x);
            if (mirroredPos.Equals(_ghostCube.gridPos))
                return;

            var mirroredObj = machineBuilder.TryPlaceCube(mirroredPos, mirroredAdjacent, _ghostCube.cubeUp, _ghostCube.currentCube, _ghostCube.rotation, _ghostCube.cubeCaster);
            if (mirroredObj != null)
                AddCubeLaunchTweener(mirroredObj);
        }

        protected void AddCubeLaunchTweener(GameObject cube)
        {
            StartCoroutine(GrowIn(cube.transform));
        }

        protected void PlayCubeFiredAudio()
        {
            Fabric.EventManager.Instance.PostEvent(AudioFabricGameEvents.CubePlace_SpecialMedium);
        }

        IEnumerator GrowIn(Transform cube)
        {
            Vector3 finalScale = cube.localScale;
            float time = 0f;
            while (time < launchTweenTime && cube != null)
            {
                cube.localScale = finalScale * (time / launchTweenTime);
                time += Time.deltaTime;
                yield return null;
            }
            if (cube != null)
                cube.localScale = finalScale;
        }
    }
}
