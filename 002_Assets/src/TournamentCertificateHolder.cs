/*
 * Fills a tournament prize certificate for one player. The four-argument SetData stores the
 * tournament, player name, title and picture, then hands off to the two-argument SetData, which
 * picks the organiser branch, the medal and the certification text. The organiser branch sets the
 * signatures and starts sponsoredText, and setSponsorers then appends the sponsor line and places
 * the sponsor logos. Logos and signatures other than the built-in sprites arrive through
 * ImageHandler download callbacks.
 */
using System.Collections.Generic;
using CommonLib;
using Messages;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TournamentCertificateHolder : BaseCertificateHolder
{
		[SerializeField]
		private Image individualSponsorLogo;
		
		[SerializeField]
		private GameObject multiSponsorWindow;
		
		[SerializeField]
		private List<Image> sponsorLogoList;

		/// <summary>
		/// Set only by the four-argument SetData; the two-argument overload reads it straight away,
		/// so that overload must not run first.
		/// </summary>
		private TournamentItem tournamentItem;
		private string categoryName = "";
		/// <summary>
		/// Joins the tournament title with the category, such as "Title - Open".
		/// </summary>
		public override string GetName
		{
			get {
                return titleText.text + " - " + categoryName;
			}
		}

		public void SetData(TournamentItem tournament, string prizeCategoryName, PrizeItem prizeItem, CommonUtils.GenericCallback clickCallback) {
            onClickCallback = clickCallback;
            this.tournamentItem = tournament;
            TournamentPlayer player = prizeItem.player;
            nameText.text = player.name;
            titleText.text = tournament.name;
            ImageHandler.Instance.DownloadProfilePic(player.playerId, player.fbId, player.profilePicType, profilepic);

            // The shorter overload can be called again later with a different category, and it
            // reuses the stored tournament.
            SetData(prizeCategoryName, prizeItem);
        }

		public void SetData(string prizeCategoryName, PrizeItem prizeItem) {
            TournamentOrganiser organiser = tournamentItem.organiser;
            categoryName = prizeCategoryName;

            // The organiser matching ValueConstants.EVTEFEN_ORGANISER_ID uses the sprites built
            // into this holder, and any other organiser has its images downloaded by id.
            if (organiser.id == ValueConstants.EVTEFEN_ORGANISER_ID) {
                setChessEraOrganiser(organiser);
            }
            else {
                setNonChessEraOrganiser(organiser);
            }

            score.text = ": " + prizeItem.player.points + " / " + tournamentItem.totalRounds;

            //medal
            hideAllGoodies();
            rankHolder.gameObject.SetActive(false);
            nameText.transform.SetYPos(20);
            scoreHolder.SetYPos(-30);
            // With no cash prize the bronze medal is shown whatever the position. Otherwise
            // positions 1 to 3 pick a trophy (position 2 gives trophies[1]), 4 to 9 a numbered
            // gold medal, and 10 or more a numbered silver medal.
            if (prizeItem.cashPrize <= 0) {
                bronzeMedal.SetActive(true);
            }
            else if (prizeItem.position <= 3) {
                trophies[prizeItem.position - 1].SetActive(true);
            }
            else if (prizeItem.position < 10) {
                goldMedal.SetActive(true);
                goldMedalRankText.text = prizeItem.position + "";
            }
            else {
                silverMedal.SetActive(true);
                silverMedalRankText.text = prizeItem.position + "";
            }

            System.DateTime startTime = Utilities.ConvertJavaDateToDateTime(tournamentItem.startDate);
            System.DateTime endTime = Utilities.ConvertJavaDateToDateTime(tournamentItem.endDate);

            certificationText.text = "in the Online Chess Tournament " + categoryName + " Category, organized by <b>" + organiser.name + "</b>"
                + ((organiser.id != 0) ? " in association with <b>'Chess Era'</b>" : "") + " held ";

            // Only day and month are compared. When both match, a single date is printed, and
            // otherwise a from/to range.
            if (startTime.Day == endTime.Day && startTime.Month == endTime.Month) {
                certificationText.text += "on " + startTime.ToString("dd MMMM, yyyy") + ".";
            }
            else {
                certificationText.text += "from " + startTime.ToString("dd MMMM, yyyy") + " to " + endTime.ToString("dd MMMM, yyyy") + ".";
            }
        }

        private void setChessEraOrganiser(TournamentOrganiser organiser) {
            organiserSign.sprite = garreviaSign;
            organiserSign.SetNativeSize(200, 70);
            organiserLogo.sprite = chessEraLogo;
            organiserLogo.SetNativeSize(150, 140);
            rightSign.sprite = cysafenSign;
            rightSign.SetNativeSize(145, 145);
            organiserSignName.text = tournamentItem.santuName;
            rightSignName.text = tournamentItem.stanyName;

            // Assigned here and appended to by setSponsorers, so the organiser text must be set
            // before the sponsor line.
            sponsoredText.text = "Organized by <b>Chess Era</b>\n";

            setSponsorers(true);
        }

        private void setNonChessEraOrganiser(TournamentOrganiser organiser) {
            // Sizing runs in the download callback, after the downloaded sprite is in place.
            ImageHandler.Instance.DownloadOrganiserImage(organiser.id, ImageHandler.OrganiserImage.Signature, organiserSign, (data) => {
                organiserSign.SetNativeSize(200, 70);
            });

            ImageHandler.Instance.DownloadOrganiserImage(organiser.id, ImageHandler.OrganiserImage.Logo, organiserLogo, (data) => {
                organiserLogo.SetNativeSize(150, 140);
            });
            organiserSignName.text = "<color=#403E3A><b><size=22>" + organiser.personName + "</size></b></color>\n"
                    + "<color=#661913><size=17>" + organiser.designation + "\n" + organiser.extraInfo + "</size></color>";

            rightSign.sprite = garreviaSign;
            rightSign.SetNativeSize(145, 145);
            rightSignName.text = tournamentItem.santuName;

            sponsoredText.text = "Organized by <b>" + organiser.name + "</b>\n";

            setSponsorers(false);
        }

        /// <summary>
        /// All sponsor images are hidden first. Then the single logo slot is filled, and the
        /// multi-sponsor window and the sponsor names are set up.
        /// </summary>
        private void setSponsorers(bool isChessEraOrganiser) {
            individualSponsorLogo.gameObject.SetActive(false);
            multiSponsorWindow.SetActive(false);
            foreach (Image sponsorLogo in sponsorLogoList) {
                sponsorLogo.gameObject.SetActive(false);
            }

            // For other organisers with zero or several sponsors, the single slot shows the
            // built-in logo. With exactly one sponsor, that sponsor's logo is downloaded instead.
            // For the built-in organiser with zero or several sponsors, the slot stays hidden.
            if ((!isChessEraOrganiser) && (tournamentItem.sponsorers.Count > 1 || tournamentItem.sponsorers.Count == 0)) {
                individualSponsorLogo.sprite = chessEraLogo;
                individualSponsorLogo.gameObject.SetActive(true);
                individualSponsorLogo.SetNativeSize(150, 140);
            }
            else if (tournamentItem.sponsorers.Count == 1) {
                ImageHandler.Instance.DownloadOrganiserImage(tournamentItem.sponsorers[0].id, ImageHandler.OrganiserImage.Logo, individualSponsorLogo, (data) => {
                    individualSponsorLogo.gameObject.SetActive(true);
                    individualSponsorLogo.SetNativeSize(150, 140);
                });
            }

            if (tournamentItem.sponsorers.Count > 0) {
                // The window is shown only for two or more sponsors, and the loop checks this to
                // decide whether to download each logo.
                multiSponsorWindow.SetActive(tournamentItem.sponsorers.Count > 1);

                string sponsorerTxt = "";
                int size = tournamentItem.sponsorers.Count;
                for (int i = 0; i < size; i++) {
                    TournamentOrganiser sponsorer = tournamentItem.sponsorers[i];
                    sponsorerTxt += (sponsorer.name + ", ");

                    if (multiSponsorWindow.activeSelf) {
                        // Sponsor i goes into sponsorLogoList[i], so the list needs at least as
                        // many images as there are sponsors.
                        ImageHandler.Instance.DownloadOrganiserImage(sponsorer.id, ImageHandler.OrganiserImage.Logo, sponsorLogoList[i], (destination) => {
                            Image img = (Image)destination;
                            img.gameObject.SetActive(true);
                            img.SetNativeSize(140, 100);
                        });
                    }
                }
                // Drops the trailing ", ": sponsors A and B build "A, B, ", which becomes "A, B".
                sponsoredText.text += "Sponsored by <b>" + sponsorerTxt.Substring(0, sponsorerTxt.Length - 2) + "</b>";
            }
        }
}
