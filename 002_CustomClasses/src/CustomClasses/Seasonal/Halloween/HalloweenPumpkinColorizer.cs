/*
 * Colours a Halloween pumpkin according to whether the local player is on its owning team. After
 * injection it listens for player machine registrations. On the local player's registration it
 * unsubscribes and compares teams. For an ally it colours the lights and, two frames later, swaps
 * the insides material for a shared ally material. For an opponent it only colours the lights. On
 * every path except the early return, the component then schedules its own removal.
 */
using System;
using System.Collections;
using UnityEngine;
using Svelto.IoC;
using Utility;

namespace CustomClasses.Seasonal.Halloween
{
    public class HalloweenPumpkinColorizer : MonoBehaviour, IInitialize
    {
        /// <summary>
        /// Team that owns this pumpkin, compared against the local player's team.
        /// </summary>
        public int owningTeamID;

        [Inject]
        PlayerTeamsContainer teamsContainer { get; set; }

        [Inject]
        PlayerMachineBuiltListener playerMachineBuilt { get; set; }

        public void OnDependenciesInjected()
        {
            // Subscribed here because the injected listener is not available before injection
            // completes.
            playerMachineBuilt.OnPlayerRegisterred += OnPlayerMachineRegistered;
        }

        private void OnPlayerMachineRegistered(int playerId)
        {
            try
            {
                // Registrations of other players return early and keep the handler subscribed.
                if (!teamsContainer.IsMe(playerId, global::TargetType.Player))
                {
                    return;
                }

                // Unsubscribed only once the local player is found, so the colouring runs once.
                playerMachineBuilt.OnPlayerRegisterred -= OnPlayerMachineRegistered;

                int myTeam = teamsContainer.GetPlayerTeam(global::TargetType.Player, playerId);
                bool isOpponent = owningTeamID != myTeam;
                if (!isOpponent)
                {
                    TaskRunner.Instance.Run(UpdateAllyMaterialTask());
                    // The first argument is false for allies and true for opponents; the local
                    // player's team is passed in both cases.
                    TeamColourUtility.ColourLights(false, gameObject, myTeam);
                }
                else
                {
                    TeamColourUtility.ColourLights(true, gameObject, myTeam);
                }
            }
            catch (Exception e)
            {
                Utility.Console.LogError(new Exception("Error in HalloweenPumpkinColorizer", e));
            }

            // Reached after success and after a caught exception alike; Destroy(this) removes only
            // this component, not the GameObject.
            TaskRunner.Instance.RunWithDelay(() =>
            {
                Destroy(this);
            }, 1);
        }

        IEnumerator UpdateAllyMaterialTask()
        {
            // Waits two end-of-frame steps before scanning renderers.
            yield return WaitCache.WaitForEndOfFrame();
            yield return WaitCache.WaitForEndOfFrame();

            var meshRenderers = GetComponentsInChildren<MeshRenderer>();
            Material allyMat = null;
            if (HalloweenPumpkinMaterialCache.AllyInsidesMaterial != null)
            {
                allyMat = HalloweenPumpkinMaterialCache.AllyInsidesMaterial;
            }

            foreach (var rend in meshRenderers)
            {
                if (rend == null) continue;

                for (int i = 0; i < rend.sharedMaterials.Length; i++)
                {
                    var m = rend.sharedMaterials[i];
                    // The material name is compared case-insensitively with "Pumpkin_Insides".
                    if (m.name.Equals(HalloweenPumpkinMaterialCache.InsidesMaterialName, StringComparison.OrdinalIgnoreCase))
                    {
                        if (allyMat == null)
                        {
                            Utility.Console.Log("Ally pumpkin material not cached yet - creating and caching it now");
                            // The emission is set on the shared source material before it is
                            // copied, so the copy also carries 25.
                            m.SetFloat("_Emission", 25);
                            allyMat = new Material(m);
                            allyMat.SetColor("_Color", TeamColourUtility.lightColours[0]);
                            // The ally copy uses its _Illum texture as its main texture and the
                            // team light colour at index 0.
                            allyMat.SetTexture("_MainTex", allyMat.GetTexture("_Illum"));
                            HalloweenPumpkinMaterialCache.AllyInsidesMaterial = allyMat;
                        }

                        // The sharedMaterials getter returns an array copy, so the edited array
                        // must be assigned back.
                        var mats = rend.sharedMaterials;
                        mats[i] = allyMat;
                        rend.sharedMaterials = mats;
                        // Only the first matching slot on each renderer is replaced.
                        break;
                    }
                }
            }
        }
    }
}
