/*
 * Shows the kill streak as up to five point markers, visible only during a game; Points needs at
 * least five entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class KillsInRow : MonoBehaviour
{
    public List<GameObject> Points;

    private void Awake()
    {
        GameController.KillsInRowCountChange += KillsInRowCountChange;
        GameController.OnGameStartedStateChanged += OnGameStartedStateChanged;
        Set(0);

        OnGameStartedStateChanged();
    }

    void OnDestroy()
    {
        GameController.KillsInRowCountChange -= KillsInRowCountChange;
        GameController.OnGameStartedStateChanged -= OnGameStartedStateChanged;
    }

    private void OnGameStartedStateChanged()
    {
        gameObject.SetActive(GameController.IsGameStarted);
    }


    void KillsInRowCountChange()
    {
        Set(MonoBehaviourSingleton<GameController>.Instance.KillsInRow);
    }

    void Set(int count)
    {
        // Nonzero counts wrap into 1..5 so a full row stays lit: 7 lights 2 points, 10 lights 5,
        // and 0 lights none.
        if (count != 0)
        {
            count %= 5;
            if (count == 0) count = 5;
        }
        for (int i = 0; i < 5; i++)
        {
            Points[i].SetActive(count > i);
        }
    }
}
