/*
 * Lets the player jump by swiping with the first touch. Each frame it speeds up falls, tests the
 * ground with a 0.5-unit raycast, and, while Running or in Tutorial, grounded, centred and not
 * getting up, records where a swipe begins. When the swipe ends, it launches the player along it
 * with a matching animator trigger. When grounded away from the centre, it runs back through
 * BackToCenter, then snaps x and requests Idle on arrival. State shared with PlayerBase (_isMid,
 * _playOnce, _areaInput) links these steps across frames.
 */
using Velvetra.Game.SuperPenaty.Unity.Assets.Scripts.Player;
using UnityEngine;

public class PlayerTouch : PlayerBase
{
    private bool _canFinishTouch;

    private Vector3 _initialPos;
    private Vector3 _finalPos;

    private bool _backToCenter;

    private void Start()
    {
        // With None pending, SetAnimation does nothing until a swipe is classified.
        _areaInput = AreaInput.None;

        _anim = GetComponent<Animator>();

        // An object tagged "GameControl" with a GameControl component must exist when Start runs.
        _gameControl = GameObject.FindGameObjectWithTag("GameControl").GetComponent<GameControl>();
    }

    private void Update()
    {
        // Runs every frame whatever the input, so extra fall speed and the out-of-bounds reset
        // apply even with no touch.
        AddGravity();

        _grounded = Physics.Raycast(groundCheck.position, -Vector3.up, 0.5f, whatIsGround.value);

        _anim.SetBool("Grounded", _grounded);

        if (Input.touchCount > 0)
        {
            if (_gameControl.gameState == GameControl.GameState.Running || _gameControl.gameState == GameControl.GameState.Tutorial)
            {
                    if (_grounded)
                    {
                        // _isMid is the value set by the centring block at the end of the previous
                        // frame.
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
                                            // Only the first touch is read, so other fingers are
                                            // ignored.
                                            Touch touch = Input.GetTouch(0);
                                            
                                            if (touch.phase == TouchPhase.Began)
                                            {
                                                // Keeps the first Began position, so the start of a
                                                // swipe is recorded once.
                                                if (!_canFinishTouch)
                                                {
                                                    _initialPos = ConvertInputPos(touch.position);
                                                    _canFinishTouch = true;
                                                }
                                            }

                                            // Ended is handled only if all the state checks still
                                            // pass in that frame. Otherwise the swipe is dropped
                                            // below.
                                            if (_canFinishTouch && touch.phase == TouchPhase.Ended)
                                            {
                                                audio.PlayOneShot(soundJump);
                                                _finalPos = ConvertInputPos(touch.position);
                                                // A horizontal change beyond 2.5 world units wins;
                                                // otherwise the vertical change picks Top or Down.
                                                // SetAnimation fires that trigger and resets the
                                                // pending direction.
                                                GetJumpDirection(_initialPos, _finalPos);
                                                SetAnimation();

                                                // The jump follows the swipe's direction, not its
                                                // length. Example: from (0,0) to (3,4) gives
                                                // (0.6,0.8); with speed 600 and a 0.02 s step, the
                                                // velocity is (7.2,9.6,0).
                                                Vector3 direction = (_finalPos - _initialPos).normalized;

                                                float time = Time.fixedDeltaTime;

                                                // Scaled by the fixed physics step as in the mouse
                                                // player, so launch speed is the same at any frame
                                                // rate.
                                                rigidbody.velocity = new Vector3(direction.x * speed * time, direction.y * speed * time, 0);

                                                // Cleared so the next Began can record a new start.
                                                _canFinishTouch = false;
                                            }
                                        }
                                    }
                                }
                            }

                        }
                    }

            }

            // A swipe that ends or is cancelled where it can't launch is dropped with its start.
            TouchPhase phase = Input.GetTouch(0).phase;
            // This check runs even outside Running and Tutorial, so a swipe never carries into the
            // next touch.
            if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled)
            {
                _canFinishTouch = false;
            }
        }

        if (_grounded)
        {
            _isMid = false;

            // Only x is compared, since y and z are zeroed in both points. Within 1 unit the
            // player counts as centred, and the running sound is re-armed for the next trip back.
            if (Vector3.Distance(new Vector3(playerCenter.position.x, 0, 0), new Vector3(startPos.position.x, 0, 0)) < 1) // se o player estiver no centro
            {
                _isMid = true;
                _playOnce = true;
            }


            if (!_isMid)
            {
                BackToCenter();
                // Remembers that a return trip happened, so x is snapped once the player is
                // centred again.
                _backToCenter = true;
            }
            else
            {
                if (!_anim.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
                {
                    if (_backToCenter)
                    {
                        _backToCenter = false;
                        // Uses the same x that AddGravity uses for its out-of-bounds reset.
                        transform.position = new Vector3(-7.7f, transform.position.y, transform.position.z);
                    }
                    // Set on each centred grounded frame until the animator reports the Idle
                    // state.
                    _anim.SetTrigger("Idle");
                }
            }
        }
    }


}
