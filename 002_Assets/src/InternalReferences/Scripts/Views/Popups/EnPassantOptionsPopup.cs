/*
 * Shows a single-choice list of en passant options in rows that are reused, cloned or hidden to
 * match the data. Each row reports its clicks back here, and the popup keeps exactly the clicked
 * row checked. Clicked rows are reported back through onEnPassantRowClick. The current choice is
 * read back from the rows' check marks.
 */
using CommonLib;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EnPassantOptionsPopup : BasePopup
{
    [SerializeField]
    private List<EnPassantRow> enPassantList;

    private const int POPUP_HEIGHT = 80;
    private const int INCREMENT = 65;

    /// <summary>
    /// Example: with 3 rows and 5 entries, rows 0–2 are updated and two clones of row 0 are
    /// appended. With 5 rows and 2 entries, rows 2–4 are hidden. At least one row must exist before
    /// cloning.
    /// </summary>
    public void SetData(List<string> enPassantData, string choosenEnPassant)
    {
        int dataLength = enPassantData.Count;
        int rowCount = enPassantList.Count;

        int adjustedLength = (rowCount < dataLength) ? rowCount : dataLength;
        for (int i = 0; i < adjustedLength; i++)
        {
            enPassantList[i].SetData(enPassantData[i], onEnPassantRowClick);
            enPassantList[i].SelectRow(enPassantData[i].Equals(choosenEnPassant));
        }

        for(int i = rowCount; i < dataLength; i++)
        {
            EnPassantRow newRow = Instantiate(enPassantList[0], enPassantList[0].transform.parent, false);
            newRow.SetData(enPassantData[i], onEnPassantRowClick);
            newRow.SelectRow(enPassantData[i].Equals(choosenEnPassant));
            enPassantList.Add(newRow);
        }

        for (int i = dataLength; i < rowCount; i++)
        {
            enPassantList[i].gameObject.SetActive(false);
        }

        // The height grows by INCREMENT per extra entry, so 3 entries give 80 + 2·65 = 210.
        popupSize.y = POPUP_HEIGHT + (dataLength - 1) * INCREMENT;
    }

    /// <summary>
    /// Selection is single: only the row that raised the click keeps its check mark.
    /// </summary>
    private void onEnPassantRowClick(System.Object clickObject)
    {
        foreach (EnPassantRow row in enPassantList)
        {
            row.SelectRow(row.Equals(clickObject));
        }
    }


    /// <summary>
    /// Returns the name of the first checked row, or an empty string if none is checked.
    /// </summary>
    public string SelectedEnPassant
    {
        get
        {
            foreach (EnPassantRow row in enPassantList)
            {
                if (row.IsSelected)
                {
                    return row.RowName;
                }
            }

            return "";
        }
    }
}
