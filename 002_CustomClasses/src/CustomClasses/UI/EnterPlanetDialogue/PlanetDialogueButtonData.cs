/*
 * Models the enter-planet dialogue layout as read by XmlSerializer: a "Layout" root holds Button
 * entries with a name, description, icon and a FadeParams string in the form "delay;time". The
 * parsed fadeParameters field is ignored by XML, so FinishLoading must run after deserialization
 * to fill it.
 */
using System;
using UnityEngine;
using CustomClasses;
using CustomClasses.Simulation;
using CustomClasses.Simulation.RobotSwitching;
using System.Xml.Serialization;
using System.Globalization;

namespace CustomClasses.UI.EnterPlanetDialogue
{
    [XmlRoot("Layout")]
	class EnterPlanetDialogueLayout
	{
		public EnterPlanetDialogueButton[] Buttons = new EnterPlanetDialogueButton[0];
	}

	class EnterPlanetDialogueButton
	{
        public string Name;
        public string Desc;
        public string Icon;
        public string FadeParams = "0;0.5";

        [NonSerialized]
        [XmlIgnore]
        public FadeParameters fadeParameters;

        public struct FadeParameters
        {
            public float fadeInDelay;
            public float fadeInTime;
        }

        /// <summary>
        /// Sets the defaults (0 and 0.5) first, then parses each part with the invariant culture
        /// and swallows any failure. Example: "0.3" sets the delay to 0.3, then splitted[1] throws,
        /// so the time stays 0.5. A null FadeParams keeps both defaults.
        /// </summary>
        internal void FinishLoading()
        {
            try
            {
                fadeParameters = new FadeParameters()
                {
                    fadeInDelay = 0.0f,
                    fadeInTime = 0.5f
                };

                string[] splitted = FadeParams.Split(';');

                fadeParameters.fadeInDelay = float.Parse(splitted[0], CultureInfo.InvariantCulture);
                fadeParameters.fadeInTime = float.Parse(splitted[1], CultureInfo.InvariantCulture);
            }
            catch
            {

            }
        }
    }
}
