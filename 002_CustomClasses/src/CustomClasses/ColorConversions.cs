using System.Xml.Serialization;
using System;
using UnityEngine;

namespace CustomClasses {
    /// <summary>
    /// Colour stored as 0-255 integer channels for XML config files; values are not clamped, so
    /// out-of-range numbers pass straight into the Unity colour.
    /// </summary>
    public struct ConfigableColor {
        [XmlAttribute] public int R;
        [XmlAttribute] public int G;
        [XmlAttribute] public int B;

        /// <summary>
        /// Automatically converts an RGB to a Unity assignable RGB
        /// </summary>
        /// <param name="r">0 to 255</param>
        /// <param name="g">0 to 255</param>
        /// <param name="b">0 to 255</param>
        public ConfigableColor(Byte r, Byte g, Byte b) {
            this.R = r;
            this.G = g;
            this.B = b;
        }

        public ConfigableColor(int r, int g, int b) {
            this.R = r;
            this.G = g;
            this.B = b;
        }

        /// <summary>
        /// Divides each channel by 255, so 255 becomes 1 and 128 becomes about 0.502.
        /// </summary>
        public static implicit operator Color(ConfigableColor cc) {
            return new Color(cc.R / 255f, cc.G / 255f, cc.B / 255f);
        }
    }

    /// <summary>
    /// Same as ConfigableColor with an alpha channel; constructors without alpha make it fully
    /// opaque (255).
    /// </summary>
    public struct ConfigableColorAlpha {
        [XmlAttribute] public int R;
        [XmlAttribute] public int G;
        [XmlAttribute] public int B;
        [XmlAttribute] public int A;

        /// <summary>
        /// Automatically converts an RGBA into color with alpha support
        /// </summary>
        /// <param name="r">0 to 255</param>
        /// <param name="g">0 to 255</param>
        /// <param name="b">0 to 255</param>
        /// <param name="a">0 to 255</param>
        public ConfigableColorAlpha(Byte r, Byte g, Byte b, Byte a) {
            this.R = r;
            this.G = g;
            this.B = b;
            this.A = a;
        }

        public ConfigableColorAlpha(int r, int g, int b, int a) {
            this.R = r;
            this.G = g;
            this.B = b;
            this.A = a;
        }

        /// <summary>
        /// Automatically converts an RGB into color without alpha support
        /// </summary>
        /// <param name="r">0 to 255</param>
        /// <param name="g">0 to 255</param>
        /// <param name="b">0 to 255</param>
        public ConfigableColorAlpha(Byte r, Byte g, Byte b) {
            this.R = r;
            this.G = g;
            this.B = b;
            this.A = 255;
        }

        public ConfigableColorAlpha(int r, int g, int b) {
            this.R = r;
            this.G = g;
            this.B = b;
            this.A = 255;
        }

        /// <summary>
        /// Grey from one value, e.g. 128 gives R, G and B all 128, opaque by default.
        /// </summary>
        public static ConfigableColorAlpha FromGrayscale(Byte rgb, Byte alpha = 255) {
            return new ConfigableColorAlpha(rgb, rgb, rgb, alpha);
        }
        public static ConfigableColorAlpha FromGrayscale(int rgb, int alpha = 255) {
            return new ConfigableColorAlpha(rgb, rgb, rgb, alpha);
        }

        public static implicit operator Color(ConfigableColorAlpha cc) {
            return new Color(cc.R / 255f, cc.G / 255f, cc.B / 255f, cc.A / 255f);
        }
    }
}
