using UnityEngine;
using Velvetra.Game.SuperPenaty.Unity.Assets.Scripts.Player;

namespace Velvetra.Game.SuperPenaty.Unity.Assets.Scripts
{
    /// <summary>
    /// A thrown ball or chicken: kicked once toward the keeper, it counts one save when it touches
    /// the keeper or one goal of its TypeOfGoal when it enters the net, whichever comes first, and
    /// is gone after TimeToDeath seconds.
    /// </summary>
    public class ThrownObject : PenaltyBall
    {
        public GameManager.TypeOfGoals TypeOfGoal;

        protected override void Start()
        {
            base.Start();
            Destroy(gameObject, TimeToDeath);
        }

        protected override void Movement()
        {
            if (!_justAddOneForce)
            {
                _justAddOneForce = true;
                rigidbody.AddForce((_gameManager.player.transform.position - transform.position).normalized * Speed);
            }
        }

        protected override void OnTriggerEnter(Collider other)
        {
            if (!_justOneDefense && other.GetComponent<Rede>() != null)
            {
                _justOneDefense = true;
                _gameManager.TypeOfGoal = TypeOfGoal;
                _gameManager.Goals++;
            }
        }

        protected override void OnCollisionEnter(Collision other)
        {
            if (!_justOneDefense && other.collider.GetComponent<PlayerBase>() != null)
            {
                _justOneDefense = true;
                _gameManager.Defenses++;
            }
        }
    }
}
