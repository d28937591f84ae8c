/*
 * Player view whose name text shows a computer level number.
 */
using UnityEngine;
using Messages;
using TMPro;

public class ComputerViewGame : BasePlayerView {

    public int ComputerLevel {
        set {
            playerName.text = "" + value;
        }
    }
}
