/*
 * Builds the text of a tournament rules popup from a tournament message and one chosen category,
 * filling four text fields in turn: dates, rounds, support and cheating. The overload that takes a
 * category name finds the matching category and hands off to the overload that takes the category
 * object. That overload works out how many days the tournament spans, capped at the total rounds.
 * Whether rounds equal days (one round per day) then decides between the flexible time slot rules
 * with a worked example and a short fixed start notice. Two helpers join category names or default
 * start times into readable lists. Once the text is set, the list holder is switched off and on
 * after a zero delay.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using CommonLib;
using System;
public class TournamentRulesPopup : BasePopup {
    [SerializeField]
    private TextMeshProUGUI datePoint;

    [SerializeField]
    private TextMeshProUGUI roundsPoint;

    [SerializeField]
    private TextMeshProUGUI roundsExample;

    [SerializeField]
    private TextMeshProUGUI supportPoint;

    [SerializeField]
    private TextMeshProUGUI cheatingPoint;

    [SerializeField]
    private GameObject listHolder;

    /// <summary>
    /// Uses only the first category whose name matches exactly. If no name matches, the popup text
    /// is left as it was.
    /// </summary>
    public void SetData(Messages.TournamentItem tournamentItem, string selectedCategory) {
        foreach (Messages.TournamentCategory categoryTemp in tournamentItem.categoryList) {
            if (categoryTemp.categoryName.Equals(selectedCategory)) {
                SetData(tournamentItem, categoryTemp);
                return;
            }
        }
    }
    
    public void SetData (Messages.TournamentItem tournamentItem, Messages.TournamentCategory selectedCategory) {
        HeaderText = tournamentItem.name;
        string dateStringFormat = "MMMM d";

        // An end time earlier than the start time means the daily window crosses midnight. Later
        // lines use this flag to append " the next day" to end times.
        bool isOvernight = tournamentItem.endTime < tournamentItem.startTime;
        DateTime dateStartAll = Utilities.ConvertJavaDateToDateTime(tournamentItem.startDate);
        DateTime dateEndAll = Utilities.ConvertJavaDateToDateTime(tournamentItem.endDate);
        DateTime dateResult = Utilities.ConvertJavaDateToDateTime(tournamentItem.resultDate);
        
        // Counts whole days between start and end, adding one when the leftover is more than half
        // a day. For example, 2 days 13 hours leaves 46800000 ms, and 46800000 / 86400000 ≈ 0.54,
        // so dayDiff becomes 3. A leftover of exactly 12 hours does not round up.
        TimeSpan eventDuration = dateEndAll - dateStartAll;
        long timeLong = (long)eventDuration.TotalMilliseconds;
        long timeRemainder = timeLong % 86400000;
        int dayDiff = (int)(timeLong / 86400000);
        if ((timeRemainder / 86400000f) > 0.5f) {
            dayDiff++;
        }

        // Days never exceed rounds. When the two are equal there is one round per day, and that is
        // the case the checks on totalRounds == dayDiff below treat as flexible time slots.
        if (tournamentItem.totalRounds < dayDiff) {
            dayDiff = tournamentItem.totalRounds;
        }

        // With initialComma set, the list starts with a separator so it can follow "Non Rated"
        // directly. For ["Open", "U10"] this gives ", Open and U10".
        string categoryNameList = getCategoryNameList(tournamentItem.categoryList, true);
        // Leaves out "Open" and adds no leading separator, so ["Open", "U10"] gives "U10". If Open
        // is the only category the result is empty, and the ID request sentence is skipped.
        string categoryNameListOnlyOpen = getCategoryNameList(tournamentItem.categoryList, false, "Open");

        datePoint.text = ">  The tournament is a Non Rated" + categoryNameList + ".\n";
        if (categoryNameListOnlyOpen.Length > 0) {
            datePoint.text += ">  " + categoryNameListOnlyOpen + " are requested to submit either their birth certificate or FIDE ID or AICF ID or State ID.\n";
        }
        // A current round below 1 means play has not begun, so the warm up round is announced for
        // the day before the start date.
        if (tournamentItem.currentRound < 1) {
            datePoint.text += ">  There will be a Warm Up Round on " + dateStartAll.AddDays(-1).ToString(dateStringFormat) + ": it is a trial round for everyone to gain experience on participating in the online tournament would be.\n";
        }
        // More than one day gets a date range; otherwise only the start date is shown.
        if (dayDiff > 1) {
            datePoint.text += ">  The " + (tournamentItem.currentRound < 1 ? "actual " : "") + "tournament starts from " + dateStartAll.ToString(dateStringFormat) + " and ends on " + dateEndAll.ToString(dateStringFormat) + ".\n";
        } else {
            datePoint.text += ">  The " + (tournamentItem.currentRound < 1 ? "actual " : "") + "tournament is on " + dateStartAll.ToString(dateStringFormat) + ".\n";
        }
        datePoint.text += "> Results will be announced on " + dateResult.ToString(dateStringFormat) + " at " + dateResult.ToString("hh:mm tt") + ".\n\n\n";

        string gameTimeDisplay = Utilities.GetGameTimeDisplay(tournamentItem.template.duration, tournamentItem.template.incrementTime, tournamentItem.template.gameSubVariation, false);

        string categoryDefaultTimeList = getCategoryDefaultTimeList(tournamentItem.categoryList, false);

        // The slot change limits are held in minutes and converted to milliseconds before
        // formatting. For example, 30 becomes 1800000.
        string lessTimeForSlotChange = Utilities.GetTimeDisplay(tournamentItem.timeSlotChangeBefore * 60000L, false, true, true);
        string lessTimeForSlotChangeAccept = Utilities.GetTimeDisplay(tournamentItem.timeSlotChangeAcceptBefore * 60000L, false, true, true);

        roundsPoint.text = ">  Duration of each game is " + gameTimeDisplay + ".\n";
        roundsExample.text = "\n\n";
        if (dayDiff > 1) {
            // Integer division drops the remainder, so 10 rounds over 3 days is reported as 3
            // rounds per day.
            int roundPerDay = tournamentItem.totalRounds / dayDiff;
            roundsPoint.text += ">  " + tournamentItem.totalRounds + " rounds spread over " + dayDiff + " days, " + roundPerDay + " round" + (roundPerDay > 1 ? "s" : "") + " per day.\n";
        } else {
            roundsPoint.text += ">  " + tournamentItem.totalRounds + " rounds.\n";
        }

        // defaultStartTime is read as an HHMM number, so 1930 gives hour 19 and minute 30. The
        // fixed date only carries the time for formatting. Hours must be 0–23 and minutes 0–59, or
        // the DateTime constructor throws.
        DateTime dateTimeSel = new DateTime(1986, 2, 15, selectedCategory.defaultStartTime / 100, selectedCategory.defaultStartTime % 100, 0);
        string timeSel = dateTimeSel.ToString("hh:mm tt");
        // One round per day: the text explains flexible slots, slot change requests and counter
        // offers.
        if (tournamentItem.totalRounds == dayDiff) {
            roundsPoint.text +=
                ">  Pairing will be announced by " + dateStartAll.AddHours(-2).ToString("hh:mm tt") + " and matches start at " + categoryDefaultTimeList + " by default.\n" +
                ">  Flexible time slots available between " + dateStartAll.ToString("hh:mm tt") + " to " + dateEndAll.ToString("hh:mm tt") + (isOvernight ? " the next day" : "") + ".\n" +
                ">  If you want to change the time slot, then click on your time, which gives you an option to select " + tournamentItem.numOfSelTimeSlot + " different times.\n" +
                ">  You should request for a time slot which starts at least " + lessTimeForSlotChange + " from that time or at least " + lessTimeForSlotChange + " before your current time slot.\n" +
                ">  Your opponent will receive an SMS, an Email and an app notification regarding the same.\n" +
                ">  Your opponent should accept it before " + lessTimeForSlotChangeAccept + " of either the newly requested time or the current time.\n" +
                ">  If your opponent fails to accept your request, or rejects it, then the game would be played in the already selected time slot.\n" +
                ">  Your opponent has an option to counter your time slots with their own, in that case you will get a request for the same. However, your opponent could counter before " + lessTimeForSlotChange + " of either selected time or the newly required time.\n" +
                ">  For Example:\n";
            // Times for the worked example, all taken from the category's default slot. With a
            // 07:00 PM slot and timeSlotChangeBefore = 60, timeAfter is 06:00 PM. The alternative
            // slots sit 90 minutes either side (08:30 PM and 05:30 PM), and a move to 05:30 PM
            // must be asked for by 04:30 PM.
            string timeAfter = dateTimeSel.AddMinutes(-tournamentItem.timeSlotChangeBefore).ToString("hh:mm tt");
            string timeAfterAccept = dateTimeSel.AddMinutes(-tournamentItem.timeSlotChangeAcceptBefore).ToString("hh:mm tt");
            string timeAfterPlus = dateTimeSel.AddMinutes(90).ToString("hh:mm tt");
            string timeAfterMinus = dateTimeSel.AddMinutes(-90).ToString("hh:mm tt");
            string timeAfterMinusChange = dateTimeSel.AddMinutes(-(90 + tournamentItem.timeSlotChangeBefore)).ToString("hh:mm tt");
            string timeAfterMinusChangeAccept = dateTimeSel.AddMinutes(-(90 + tournamentItem.timeSlotChangeAcceptBefore)).ToString("hh:mm tt");

            roundsExample.text = 
            "  •  If your selected time slot is " + timeSel + ".\n" +
            "  •  Now, if you want to change it to " + timeAfterPlus + ", then you should request for a change at least before " + timeAfter + ", which is " + lessTimeForSlotChange + " before the actual time slot " + timeSel + ".\n" +
            "  •  Your opponent should accept the change at least before " + timeAfterAccept + " which is " + lessTimeForSlotChangeAccept + " before the current time slot, " + timeSel + ".\n " +
            "  •  Now, if you want to change it to " + timeAfterMinus + ", then you should raise the request before " + timeAfterMinusChange + ", which is " + lessTimeForSlotChange + " before the new time slot, " + timeAfterMinus + ".\n" +
            "  •  And your opponent should accept it before " + timeAfterMinusChangeAccept + " which is " + lessTimeForSlotChangeAccept + " before the new time slot, " + timeAfterMinus + ".\n" +
            "  •  If you opponent wants to counter your request with another set of time slots, then for " + timeAfterMinus + " time slot, he/she should counter it before " + timeAfterMinusChange + ", and " + timeAfterPlus + " time slot, he/she should counter it before " + timeAfter + " as the present round starts at " + timeSel + ".\n\n\n";
        } else {
            // Fixed schedule: pairing is announced 30 minutes before the tournament start time,
            // and every match begins at that start time.
            string timeAfter = dateStartAll.AddMinutes(-30).ToString("hh:mm tt");
            roundsPoint.text +=
                ">   Pairing will be announced by " + timeAfter + " and matches start at " + dateStartAll.ToString("hh:mm tt") + ".\n";
        }

        // Each field is first assigned with "=", so calling SetData again replaces the earlier
        // text instead of adding to it.
        supportPoint.text =
            ">  The match starts exactly at your selected time.\n" +
            ">  The time will start immediately and you will lose the match if you do not turn up before the flag down.\n" +
            "> We are not responsible for any kind of internet issues or other personal errands.\n" +
            "> If you lose the match due to the same, we cannot help you in anyway.\n";
        // The rematch and early request advice is shown only in the one round per day case.
        if (tournamentItem.totalRounds == dayDiff) {
            supportPoint.text += "> If you feel that you are unable to make it for your game time, then we suggest you to raise the request at least an hour before which gives your opponent some time to adjust and accept your request.\n" +
                "> However, if you could not play due to any other natural calamities, then we would try talking to your opponent and if they agree, we would give a rematch.\n";
        }

        supportPoint.text += "\n\n";

        // Cleared first because the video lines are optional and everything after is appended.
        cheatingPoint.text = "";
        if (tournamentItem.videoEnabled) {
            cheatingPoint.text +=
               ">  There is live video integrated in the tournament where you could see your opponent and play.\n" +
                ">  Any discussion verbally or orally with respect to chess would be considered as cheating and the person would lose the match irrespective of the actual match result.\n";
        }
        cheatingPoint.text += ">  If you feel that your opponent is using any engine, then you can raise a complaint.\n" +
            ">  We will validate it, and if the complaint turns out to be true, then you will get a win. However, we will give your opponent another chance if he/she accepts and agrees to correct their mistake and play a fair game.\n";
        // With daily rounds, complaints are due by the daily end time; otherwise the limit is one
        // hour before the whole tournament ends.
        if (tournamentItem.totalRounds == dayDiff) {
            cheatingPoint.text += ">  But, one should raise the complaint before the completion of that particular round that is, " + dateEndAll.ToString("hh:mm tt") + (isOvernight ? " the next day" : "") + ".\n" +
           ">  Even if you have played at " + timeSel + " time slot, you can raise the complaint anytime before " + dateEndAll.ToString("hh:mm tt") + (isOvernight ? " the next day" : "") + " where the round ends.\n";
        } else {
            cheatingPoint.text += ">  But, one should raise the complaint before 1 hour of the completion of the Tournament.\n";
        }
        cheatingPoint.text += ">  Organiser’s decision will be final.\n" +
            "\n";

        // Deactivating and reactivating the holder re-runs OnEnable on its components, so layout
        // components work out their sizes again for the new text. This happens through the
        // controller's delayed call rather than at once.
        Scene0Controller.Instance.CallAfterDelay(0f, delegate {
            listHolder.SetActive(false);
            listHolder.SetActive(true);
        });
    }

    /// <summary>
    /// Joins category names, skipping excludeCategory. " and " is placed before the entry that is
    /// last in the full list and ", " before the others. Without initialComma, no separator goes
    /// before the first kept name.
    /// </summary>
    private string getCategoryNameList(List<Messages.TournamentCategory> categoryList, bool initialComma, string excludeCategory = "") {
        string categoryNameList = "";
        int categoryListCount = categoryList.Count;
        for (int i = 0; i < categoryListCount; i++) {
            if (excludeCategory.Equals(categoryList[i].categoryName)) {
                continue;
            }
            if (initialComma || categoryNameList.Length > 0) {
                if (i == categoryListCount - 1) {
                    categoryNameList += " and ";
                } else {
                    categoryNameList += ", ";
                }
            }
            categoryNameList += categoryList[i].categoryName;
        }
        return categoryNameList;
    }

    /// <summary>
    /// Same joining rules as getCategoryNameList, but each entry is the category's HHMM default
    /// start time formatted as "hh:mm tt". The name is added in brackets only when there is more
    /// than one category, so a single category at 1900 gives "07:00 PM".
    /// </summary>
    private string getCategoryDefaultTimeList(List<Messages.TournamentCategory> categoryList, bool initialComma, string excludeCategory = "") {
        string categoryNameList = "";
        int categoryListCount = categoryList.Count;
        for (int i = 0; i < categoryListCount; i++) {
            if (excludeCategory.Equals(categoryList[i].categoryName)) {
                continue;
            }
            if (initialComma || categoryNameList.Length > 0) {
                if (i == categoryListCount - 1) {
                    categoryNameList += " and ";
                } else {
                    categoryNameList += ", ";
                }
            }
            categoryNameList += new DateTime(1986, 2, 15, categoryList[i].defaultStartTime / 100, categoryList[i].defaultStartTime % 100, 0).ToString("hh:mm tt");
            if (categoryListCount > 1) {
                categoryNameList += " (for " + categoryList[i].categoryName + ")";
            }
        }
        return categoryNameList;
    }
}
