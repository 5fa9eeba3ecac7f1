/*
 * Makes a one-off shadow copy of this GameObject's Image, in the set color and offset, then
 * removes itself.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CustomClasses.UI
{
    class CreateImageOutline : MonoBehaviour
    {
        public Color color = Color.black * .5f;
        public Vector2 offset = new Vector2(1.5f, -1.5f);

        private void Start()
        {
            Image self = GetComponent<Image>();
            Image outline = OutlineUtil.CreateOutlineImage(
                self,
                offset,
                color
            );

            // The clone copies this component too; removing it stops the clone from making its own
            // shadow in its Start.
            Destroy(outline.GetComponent<CreateImageOutline>());
            Destroy(this);
        }
    }
}
