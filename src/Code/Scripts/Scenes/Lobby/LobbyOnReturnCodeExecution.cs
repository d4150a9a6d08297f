/*
 * On Start, runs and then clears every registered handler, so each one fires once.
 */
using System;
using UnityEngine;

public class LobbyOnReturnCodeExecution : MonoBehaviour
{
    public static event Action OnReturnCodeExecution;

    private void Start() {
        OnReturnCodeExecution?.Invoke();
        OnReturnCodeExecution = null;
    }
}
