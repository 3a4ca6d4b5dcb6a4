/*
 * Lets the player jump toward the mouse. Each frame it converts the cursor to world space, adds
 * fall speed and tests the ground. A left press while Running or in Tutorial, not over the pause
 * control, grounded, centred and not getting up, launches the player toward the cursor in the same
 * frame. Off centre, it runs back through BackToCenter, then snaps x and requests Idle.
 */
using UnityEngine;

namespace Velvetra.Game.SuperPenaty.Unity.Assets.Scripts.Player
{
    public class PlayerMouse : PlayerBase
    {
        private bool _clicked;

        private Vector3 _convertedMousePos;

        private bool _backToCenter;

        private void Start()
        {
            _areaInput = AreaInput.None;

            _anim = GetComponent<Animator>();

            _gameControl = GameObject.FindGameObjectWithTag("GameControl").GetComponent<GameControl>();
        }

        private void Update()
        {
            // Converted first because both the direction class and the launch vector use it,
            // relative to the player's position.
            var mousePos = ConvertInputPos(Input.mousePosition);

            AddGravity();

            _grounded = Physics.Raycast(groundCheck.position, -Vector3.up, 0.5f, whatIsGround.value);

            _anim.SetBool("Grounded", _grounded);

            // True only in the frame of the press, so each click can launch once.
            if (Input.GetMouseButtonDown(0))
            {
                if (_gameControl.gameState == GameControl.GameState.Running || _gameControl.gameState == GameControl.GameState.Tutorial)
                {
                    // Keeps a click on the pause control from also launching a jump.
                    if (!_gameControl.mouseOnPause)
                    {
                        if (_grounded)
                        {
                            if (_isMid)
                            {
                                if (!_anim.GetCurrentAnimatorStateInfo(0).IsName("GetUpLeft"))
                                {
                                    if (!_anim.GetCurrentAnimatorStateInfo(0).IsName("GetUpRight"))
                                    {
                                        if (!_anim.GetCurrentAnimatorStateInfo(0).IsName("GetUpLeftFirst"))
                                        {
                                            if (!_anim.GetCurrentAnimatorStateInfo(0).IsName("GetUpRightFirst"))
                                            {
                                                if (_isMid)
                                                {
                                                    _clicked = true;
                                                }
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }

            // Set and consumed in the same Update, so it never carries into the next frame.
            if (_clicked)
            {
                audio.PlayOneShot(soundJump);
                GetJumpDirection(mousePos);
                SetAnimation();

                // Normalised so that only speed sets the launch magnitude. Example: a cursor
                // offset of (3,4) gives (0.6,0.8).
                Vector3 direction = (mousePos - transform.position).normalized;

                float time = Time.fixedDeltaTime;

                // Speed is scaled by the fixed physics step, not this frame's time, so launch
                // speed is the same at any frame rate. For example, speed 600 at 0.02 s gives 12
                // units/s.
                rigidbody.velocity = new Vector3(direction.x * speed * time, direction.y * speed * time, 0);

                _clicked = false;
            }

            if (_grounded)
            {
                _isMid = false;

                // Only x is compared. Within 1 unit of startPos the player is centred, and the
                // running sound is re-armed.
                if (Vector3.Distance(new Vector3(playerCenter.position.x, 0, 0), new Vector3(startPos.position.x, 0, 0)) < 1) // se o player estiver no centro
                {
                    _isMid = true;
                    _playOnce = true;
                }


                if (!_isMid)
                {
                    BackToCenter();
                    _backToCenter = true;
                }
                else
                {
                    if (!_anim.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
                    {
                        if (_backToCenter)
                        {
                            _backToCenter = false;
                            // Snaps x once on arrival, using the same x as the out-of-bounds
                            // reset.
                            transform.position = new Vector3(-7.7f, transform.position.y, transform.position.z);
                        }
                        _anim.SetTrigger("Idle");
                    }
                }
            }
        }
    }
}
