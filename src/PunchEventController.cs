/*
 * Forwards Punch calls to the assigned Player.
 */
using UnityEngine;
using UnityEngine.UI;

public class PunchEventController : MonoBehaviour
{
    public Player player;

    public void Punch()
    {
        player.Punch();
    }
}
