/*
 * Click handlers for a puzzle-creation board menu: each one plays the shared button sound first
 * and then forwards to the matching method on the GameTableController singleton, which does the
 * actual work. The only state is the description field, exposed read-only through
 * PuzzleDescription.
 */
using UnityEngine.UI;
using UnityEngine;
using CommonLib;

public class CreatePuzzleButtons : MonoBehaviour
{
    [SerializeField]
    private InputField puzzleDescription;

    public void OnClearBoardClick()
    {
        AudioObject.Instance.PlayButtonClick();
        GameTableController.Instance.OnEmptyBoardClick();
    }

    public void OnFullBoardClick()
    {
        AudioObject.Instance.PlayButtonClick();
        GameTableController.Instance.OnFullBoardClick();
    }

    public void OnUploadPGNClick()
    {
        AudioObject.Instance.PlayButtonClick();
        GameTableController.Instance.OnUploadPGNClick();
    }

    public void OnUploadFENClick()
    {
        AudioObject.Instance.PlayButtonClick();
        GameTableController.Instance.OnUploadFENClick();
    }

    public void OnTakeAPicClick()
    {
        AudioObject.Instance.PlayButtonClick();
        GameTableController.Instance.OnTakeAPicClick();
    }

    public void OnMyWarsClick()
    {
        AudioObject.Instance.PlayButtonClick();
        GameTableController.Instance.OnMyWarsClick();
    }

    /// <summary>
    /// Reads the field's current text on each call, so callers get whatever has been typed at that
    /// moment.
    /// </summary>
    public string PuzzleDescription
    {
        get
        {
            return puzzleDescription.text;
        }
    }
}
