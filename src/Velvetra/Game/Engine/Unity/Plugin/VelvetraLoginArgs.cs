/*
 * Carries a login outcome: a message and whether the user is logged in.
 */
namespace Velvetra.Game.Engine.Unity.Plugin
{
    public class VelvetraLoginArgs
    {
        public string Message { get; set; }
        public bool UserLogged { get; set; }
    }
}
