/*
 * Turns a horizontal drag into scene navigation. The pointer x at the start of the drag is saved
 * and then compared with the pointer x at the end.
 */
namespace UI
{
    using UnityEngine;
    using UnityEngine.EventSystems;

    public class Swipe : MonoBehaviour
    {
        private float startPosX;
        [SerializeField] float swipeStep = 100f;

        public void OnBeginDrag(BaseEventData data)
        {
            // The cast assumes pointer event data. Any other event data would throw
            // InvalidCastException.
            PointerEventData pointer = (PointerEventData)data;

            startPosX = pointer.position.x;
        }

        public void OnEndDrag(BaseEventData data)
        {
            PointerEventData pointer = (PointerEventData)data;
            float posX = pointer.position.x;
            // A drag to the right longer than swipeStep moves back, and a drag to the left longer
            // than it moves forward. With a step of 100, a 60-pixel drag does nothing.
            if (posX - startPosX > swipeStep)
            {
                Assets.Scripts.GlobalGameManager.Instance.MovePrevious();
            }
            if (posX - startPosX < -swipeStep)
            {
                Assets.Scripts.GlobalGameManager.Instance.MoveNextSubScene();
            }
        }
    }
}
