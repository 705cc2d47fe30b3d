/*
 * Mini-game contract with start and cancel calls plus success, failure and cancel events.
 */
using UnityEngine;
using UnityEngine.Events;

namespace MiniGames
{
    public interface IMiniGame
    {
        void StartGame();
        void CancelGame();

        UnityEvent OnSuccess { get; }
        UnityEvent OnFailure { get; }
        UnityEvent OnCancel { get; }
    }
}
