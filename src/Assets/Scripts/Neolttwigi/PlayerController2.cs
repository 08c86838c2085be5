/*
 * Sends the fixed jumpHeight to the Animator's JumpHeight float and fires JumpTrigger on each
 * Space press, without moving anything itself.
 */
using UnityEngine;

namespace Neolttwigi
{
    public class PlayerController2 : MonoBehaviour
    {
        public float jumpHeight = 1000f;
        public Animator animator;
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Space))
            {
                animator.SetFloat("JumpHeight", jumpHeight);
                animator.SetTrigger("JumpTrigger");
            }
        }

    }
}
