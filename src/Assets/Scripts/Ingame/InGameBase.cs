/*
 * Base for in-game UI parts: Awake calls Register; subclasses implement registration and game
 * start and end.
 */
using UnityEngine;

public abstract class InGameBase : MonoBehaviour
{

    protected virtual void Awake()
    {
        Register();
    }

    public virtual void Enter()
    {

    }

    protected abstract void Register();

    public abstract void OnStartGame();

    public abstract void OnEndGame();
}
