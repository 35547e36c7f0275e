/*
 * Raises the static EndGameEvent when EndTheGame is called; the coroutine switches to evening
 * after 5 seconds and ends the game 5 seconds later.
 */
using UnityEngine;
using System.Collections;

public class EndGame : MonoBehaviour
{

    public static event System.Action EndGameEvent;
    void Start()
    {
    }

    public void EndTheGame()
    {
        if (EndGameEvent != null)
        {
            EndGameEvent();
        }
    }

    IEnumerator Testing()
    {
        yield return new WaitForSeconds(5);
        
        DncMgr.Inst.ChangeTimeOfDay(2);
        
        yield return new WaitForSeconds(5);
        EndTheGame();
    }
}
