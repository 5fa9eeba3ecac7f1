/*
 * One row of the missing-cubes list. It shows a cube's sprite, name and missing count, a locked
 * variant of that, or a closing summary row that counts the cube types that did not fit. The
 * owning view reads height to stack the rows.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CustomClasses.UI.Mothership
{
    class MissingCubesErrorScreenElement : MonoBehaviour
    {
        [SerializeField]
        private Text _cubeNameLabel;

        [SerializeField]
        private Text _cubeCountLabel;

        [SerializeField]
        private Image _cubeSpriteImage;

        [SerializeField] internal float height;

        public void SetCube(Sprite sprite, string displayName, int countMissing)
        {
            _cubeNameLabel.text = displayName;
            _cubeCountLabel.text = "x" + countMissing.ToStringWithSpacing();
            // A null sprite hides the image object rather than showing an empty image.
            _cubeSpriteImage.gameObject.SetActive(sprite != null);
            _cubeSpriteImage.sprite = sprite;
        }

        public void SetCubeLocked(Sprite sprite, string displayName, int countMissing)
        {
            this.SetCube(sprite, displayName + " <color=#c20404>[LOCKED] </color>", countMissing);
        }

        public void SetOutOfBounds(int cubeTypesLeft)
        {
            _cubeNameLabel.text = "And " + cubeTypesLeft.ToStringWithSpacing() + " more Cube Types.";
            // Summary mode blanks the count and clears the sprite, so a recycled row keeps nothing
            // from the cube it showed before.
            _cubeCountLabel.text = "";
            _cubeSpriteImage.gameObject.SetActive(false);
            _cubeSpriteImage.sprite = null;
        }
    }
}
