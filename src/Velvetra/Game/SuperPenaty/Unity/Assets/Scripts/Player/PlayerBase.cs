/*
 * Holds the state and helpers shared by the mouse and touch players, whose Update methods fill
 * _grounded and _isMid each frame. The helpers classify an input point into one of four jump
 * directions, fire the matching animator trigger, steer the player back to startPos, add fall
 * speed and reset a fallen player, convert screen points to world points, and finish the tutorial
 * on collision. _areaInput carries the classified direction from GetJumpDirection to SetAnimation.
 */
using UnityEngine;

namespace Velvetra.Game.SuperPenaty.Unity.Assets.Scripts.Player
{
    public class PlayerBase : MonoBehaviour
    {
        public float speed;

        protected bool _grounded;
        protected bool _isMid;

        /// <summary>
        /// Lets the running sound play once per trip back to centre. BackToCenter clears it, and
        /// subclasses set it again on reaching the centre.
        /// </summary>
        protected bool _playOnce = true;

        protected Animator _anim;

        public Transform startPos;
        public Transform groundCheck;
        public Transform playerCenter;
        public LayerMask whatIsGround;

        public AudioClip soundJump;
        public AudioClip soundRunning;

        protected GameControl _gameControl;

        protected AreaInput _areaInput;

        /// <summary>
        /// A horizontal move must exceed 2.5 units to count. Otherwise a higher end point gives
        /// Top, and an equal or lower one gives Down. Example: from (0,0) to (2,3) the x change of
        /// 2 is too small, so the result is Top. From (0,0) to (3,-5) the result is Right.
        /// </summary>
        protected void GetJumpDirection(Vector3 initialPos, Vector3 finalPos)
        {
            const float sensibility = 2.5f; //sensibilidade

            if (finalPos.x > (initialPos.x + (sensibility)))
            {
                _areaInput = AreaInput.Right;
            }
            else if (finalPos.x < (initialPos.x - (sensibility)))
            {
                _areaInput = AreaInput.Left;
            }
            else if (finalPos.y > initialPos.y)
            {
                _areaInput = AreaInput.Top;
            }
            else
            {
                _areaInput = AreaInput.Down;
            }
        }

        /// <summary>
        /// Same rule, but it compares the pointer's world position with the player's own position.
        /// </summary>
        protected void GetJumpDirection(Vector3 mousePos)
        {
            const float sensibility = 2.5f; //sensibilidade

            if (mousePos.x > (transform.position.x + (sensibility)))
            {
                _areaInput = AreaInput.Right;
            }
            else if (mousePos.x < (transform.position.x - (sensibility)))
            {
                _areaInput = AreaInput.Left;
            }
            else if (mousePos.y > transform.position.y)
            {
                _areaInput = AreaInput.Top;
            }
            else
            {
                _areaInput = AreaInput.Down;
            }
        }

        /// <summary>
        /// Each non-None direction fires one trigger and resets to None, so a classification fires
        /// only once.
        /// </summary>
        protected void SetAnimation()
        {
            switch (_areaInput)
            {
                case AreaInput.None:
                    break;
                case AreaInput.Down:
                    _anim.SetTrigger("Down");
                    _areaInput = AreaInput.None;
                    break;
                case AreaInput.Top:
                    _anim.SetTrigger("Jump");
                    _areaInput = AreaInput.None;
                    break;
                case AreaInput.Right:
                    _anim.SetTrigger("JumpRight");
                    _areaInput = AreaInput.None;
                    break;
                case AreaInput.Left:
                    _anim.SetTrigger("JumpLeft");
                    _areaInput = AreaInput.None;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Called on grounded frames while off centre. Left of startPos, a "RunRight" state stops
        /// the body and fires "CorrectLeft", and the move is applied only in "RunLeft". The right
        /// side mirrors this.
        /// </summary>
        protected void BackToCenter()
        {

            if (_playOnce)
            {
                _playOnce = false;
                audio.PlayOneShot(soundRunning);
            }

            if (transform.position.x < startPos.position.x)
            {
                if (_anim.GetCurrentAnimatorStateInfo(0).IsName("RunRight"))
                {
                    rigidbody.velocity = Vector3.zero;
                    _anim.SetTrigger("CorrectLeft");
                    // Below y −4 the player is placed back at (−7.7, 1, 0), the same point
                    // AddGravity uses.
                    if (transform.position.y < -4)
                    {
                        transform.position = new Vector3(-7.7f, 1f, 0);
                    }
                }

                if (_grounded && _anim.GetCurrentAnimatorStateInfo(0).IsName("RunLeft"))
                {
                    // Moves x toward startPos by deltaTime×7 of the remaining gap; at 60 fps that
                    // is about 12% per frame. y is kept, and z takes startPos's z.
                    transform.position = Vector3.Lerp(transform.position, new Vector3(startPos.position.x, transform.position.y, startPos.position.z), Time.deltaTime * 7f);
                }
                else if (_anim.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
                {
                    _anim.SetTrigger("CorrectLeft");
                }
            }
            else
            {
                if (_anim.GetCurrentAnimatorStateInfo(0).IsName("RunLeft"))
                {
                    _anim.SetTrigger("CorrectRight");
                    if (transform.position.y < -4)
                    {
                        rigidbody.velocity = Vector3.zero;
                        transform.position = new Vector3(-7.7f, 1f, 0);
                    }
                }

                if (_grounded && _anim.GetCurrentAnimatorStateInfo(0).IsName("RunRight"))
                {
                    transform.position = Vector3.Lerp(transform.position, new Vector3(startPos.position.x, transform.position.y, startPos.position.z), Time.deltaTime * 7f);
                }
                else if (_anim.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
                {
                    _anim.SetTrigger("CorrectRight");
                }
            }


        }

        protected void AddGravity()
        {
            if (rigidbody.velocity.y < 0)
            {
                // While falling, each call adds 0.25 downward. Example: vy −1 becomes −1.25. It is
                // called once per Update, so the added speed is per frame.
                rigidbody.velocity = new Vector3(rigidbody.velocity.x, rigidbody.velocity.y - 0.25f, rigidbody.velocity.z);
            }

            //correção de saida
            if (transform.position.y < -4)
            {
                transform.position = new Vector3(-7.7f, 1f, 0);
            }
        }

        /// <summary>
        /// Uses z 11 as the distance in front of the main camera, so the point lands in the world
        /// plane at that depth.
        /// </summary>
        protected Vector3 ConvertInputPos(Vector3 pos)
        {
            var inputPos = pos;
            inputPos.z = 11f;
            inputPos = Camera.main.ScreenToWorldPoint(inputPos);

            return inputPos;
        }

        public void OnCollisionEnter(Collision obj)
        {
            // Fires only during Tutorial. It stores "TutorialCompleted" in PlayerPrefs and moves
            // the state to Start, so later hits do nothing.
            if (obj.collider.tag.Equals("TutorialBall") && _gameControl != null && _gameControl.gameState == GameControl.GameState.Tutorial)
            {
                PlayerPrefs.SetString("TutorialCompleted", "True");
                PlayerPrefs.Save();
                _gameControl.gameState = GameControl.GameState.Start;
            }
        }

        /// <summary>
        /// None means no jump trigger is pending.
        /// </summary>
        protected enum AreaInput
        {
            None,
            Down,
            Top,
            Right,
            Left
        }
    }
}
