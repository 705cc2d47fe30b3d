/*
 * Mini-game contract exposing an OnCancel UnityEvent for listeners to subscribe to.
 */
using UnityEngine.Events;

namespace MiniGames
{
    public interface ICancelableMiniGame
    {
        UnityEvent OnCancel { get; }
    }
}
