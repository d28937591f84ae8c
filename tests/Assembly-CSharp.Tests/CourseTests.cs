/*
 * Drives the course screens end to end: each test starts the program from scene 0, logged in
 * through the launch data, then runs frames, clicks and types by object and method name, and waits
 * on text in the scene dump from Host.Program.Show. A coach account browses and edits folders,
 * creates every question type, and edits, replaces and assigns a file; it also views a discussion
 * and the batch dashboards. A student account opens its course, answers questions wrong and then
 * right, and is scored. A SocketPlayer acts as a second client where a test needs one, and
 * ServerPrinted checks the server's logged lines for the message ids that must have passed.
 */
using System;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AssemblyCSharp.Tests
{
    /// <summary>The course jobs, run from the program's start: the coach's database, questions, batches; the student's course.</summary>
    public class CourseTests : JobTests
    {
        /// <summary>
        /// The shared server fixture is handed to JobTests, which keeps it as Server for its port
        /// and logged lines.
        /// </summary>
        public CourseTests(GameServerFixture server) : base(server)
        {
        }

        // the server's output comes through a pipe, after the client has its answer
        private void OpenCourses(string launchData)
        {
            // Each test restarts the program on a fresh data folder so that nothing from an
            // earlier test's session is reused. The course button is clicked only after InLobby
            // finds the lobby objects.
            TestSetup.UseFreshDataFolder();
            Start(launchData);
            Assert.True(RunUntil(InLobby));
            Do("click PlayerButtons.OnCourseButtonClick");
        }

        [Fact]
        public void CoachBrowsesAddsRenamesAndDeletesFolders()
        {
            OpenCourses("&u=alice@example.com&p=alice123");
            // Waits for both the header and the first folder's name, so the click below lands on a
            // loaded list.
            Assert.True(RunUntil(() => Shows("headerText [Text: \"My Database\"]") && Shows("[TextMeshProUGUI: \"Courses\"]")));
            Do("click CourseFolder.ClickedOnMe");
            Assert.True(RunUntil(() => Shows("headerText [Text: \"Courses\"]") && Shows("[TextMeshProUGUI: \"Openings\"]")));

            // Opens the new-folder input and submits it empty first, which must be refused with
            // the toast before a name is typed.
            Do("click CourseListPopup.OnPlusButtonClick");
            Do("click NewFileMenuPopup.OnNewFolderButton");
            Do("click InputPopup.OnButtonClick");
            Assert.True(RunUntil(() => Shows("Toast\n    messageText [Text: \"Enter the New Folder Name\"]")));
            Do("type InputPopup.input A1 Tactics");
            Do("click InputPopup.OnButtonClick");
            Assert.True(RunUntil(() => Shows("[TextMeshProUGUI: \"A1 Tactics\"]")));

            // The rename takes effect without a separate save click: the list shows the new name
            // and the old one is gone.
            Do("click CourseFolder.OnSettingsClick");
            Do("type CourseFolderSettings.courseName A2 Tactics");
            Assert.True(RunUntil(() => Shows("[TextMeshProUGUI: \"A2 Tactics\"]") && !Shows("A1 Tactics")));
            // Deleting needs the confirmation. Afterwards the list falls back to the remaining
            // folder, and the server must have logged a line with that prefix and message id.
            Do("click CourseFolderSettings.OnDeleteClick");
            Do("click ConfirmationPopup.OnYesClick");
            Assert.True(RunUntil(() => !Shows("A2 Tactics") && Shows("[TextMeshProUGUI: \"Openings\"]")));
            Assert.True(ServerPrinted(line => line.StartsWith("-> ") && line.Contains("\"messageId\":1700009")));
        }

        [Fact]
        public void CoachCreatesQuestionsOfEachTypeIntoFile()
        {
            OpenCourses("&u=alice@example.com&p=alice123");
            Assert.True(RunUntil(() => Shows("[TextMeshProUGUI: \"Courses\"]")));
            Do("click CourseListPopup.ShowFolders 00");
            Do("click CourseListPopup.OnPlusButtonClick");
            Do("click NewFileMenuPopup.OnNewCourseButton");
            // Building the question type popup may take longer, so the wait is raised to 30
            // seconds.
            Assert.True(RunUntil(() => Shows("CourseQuestionTypePopup(Clone)"), 30));
            Do("click QuestionTypeView.OnSelect");
            Assert.True(RunUntil(() => Shows("TheoryQuestionWindow(Clone)") && !Shows("CourseQuestionTypePopup(Clone)")));

            // A first save with no title must be refused with the title prompt, which is dismissed
            // before the fields are filled.
            Do("click CourseQuestionCreationWindow.OnSaveClicked");
            Assert.True(RunUntil(() => Shows("Please enter the Question Title.")));
            Do("click InformationPopup.hidePopup");
            Assert.True(RunUntil(() => !Shows("InformationPopup(Clone)")));
            Do("type Board.puzzleDescriptionInput What is a fork?");
            Do("type TheoryQuestionWindow.theoryField A fork attacks two pieces at once.");
            Do("click CourseQuestionCreationWindow.OnSaveClicked");
            // A valid save shows the save-here button in the course list, where the place for the
            // question is chosen.
            Assert.True(RunUntil(() => Shows("saveHereButton")));
            // saved into a new file
            Do("click CourseListPopup.OnSaveHereClick");
            // As with folders, an empty file name is refused first. The file is then created as
            // Forks and the question is uploaded into it.
            Do("click InputPopup.OnButtonClick");
            Assert.True(RunUntil(() => Shows("Toast\n    messageText [Text: \"Enter the New File Name\"]")));
            Do("type InputPopup.input Forks");
            Do("click InputPopup.OnButtonClick");
            Assert.True(RunUntil(() => Shows("Question Uploaded Successfully.")));
            // Declining the follow-up returns to the lobby with the course list still open, which
            // the next wait checks.
            Do("click ConfirmationPopup.OnNoClick");

            // the other types, from the new file's list: each refused without its answer, then saved into the file
            Assert.True(RunUntil(() => InLobby() && Shows("CourseListPopup(Clone)"), 30));
            Do("click CourseListPopup.ShowFolders 00");
            Assert.True(RunUntil(() => Shows("CourseFile(Clone)\n              nameText [TextMeshProUGUI: \"Forks\"]")));
            // The new file's row is a clone, so it is addressed by its clone name; opening it
            // shows the file's question list headed Forks.
            Do("click CourseFile(Clone).ClickedOnMe");
            Assert.True(RunUntil(() => Shows("PGNListPopup(Clone)") && Shows("headerText [Text: \"Forks\"]")));
            Do("click PGNListPopup.OnNewQuestionClick");
            (int type, string title, string refusal, string[] answer)[] questions =
            {
                (1, "Watch the opening video", "Please enter a Video URL.", new[] { "type VideoQuestionWindow.urlInput https://youtu.be/dQw4w9WgXcQ" }),
                (2, "Is castling allowed here?", "Please select an Answer.", new[] { "click YesNoQuestionWindow.OnYesClick" }),
                (3, "Best first move?", "Please input an option for 'Option 1 - '.", new[] { "type answerOption.optionInput e4",
                    "click answerOption.OnAddButtonClick", "type answerOption(Clone).optionInput a4", "click answerOption.OnSelectButtonClick" }),
                (4, "Name the square of the e-pawn after 1.e4", "Please Add Notation Answers", new[] { "click Board.OnFullBoardClick true",
                    "click WriteBoardNotationWindow.OnAddAnswerClick false", "click Square(Clone)[28].PointerClick" }),
                (5, "Mark the centre squares", "Please select the answer squares.", new[] { "click MarkSquaresButton.OnButtonClick",
                    "click Square(Clone)[27].PointerClick", "click Square(Clone)[28].PointerClick" }),
                (6, null, null, new string[0]),
                (7, "Move the white pieces only", "Please Add Answers", new[] { "click Board.OnFullBoardClick true", "click PuzzleQuestionWindow.OnAddAnswerClick true",
                    "click pawnsLayer/SinglePawn(Clone)[20].MouseDown", "click Square(Clone)[28].PointerClick" }),
                (8, "Which board comes after 1.e4?", "Please add Correct Answer Board View", new[] { "click Board.OnFullBoardClick true", "click PuzzleQuestionWindow.OnAddAnswerClick true",
                    "click pawnsLayer/SinglePawn(Clone)[20].MouseDown", "click Square(Clone)[28].PointerClick", "click PuzzleSolver.OnSubmitClick" }),
                (9, "Count the material", "Please enter White's Value.", new[] { "type RelativeValueQuestionWindow.whiteValue 39",
                    "type RelativeValueQuestionWindow.blackValue 39" }),
                (10, "White to play", "Please Add Answers", new[] { "click Board.OnFullBoardClick true", "click PuzzleQuestionWindow.OnAddAnswerClick true",
                    "click pawnsLayer/SinglePawn(Clone)[20].MouseDown", "click Square(Clone)[28].PointerClick" }),
                (11, "Is this position equal?", "Please select an Answer.", new[] { "click YesNoQuestionWindow.OnNoClick" }),
            };
            // Each pass starts from the type popup, which the confirmation at the end of the
            // previous pass brings back.
            foreach ((int type, string title, string refusal, string[] answer) in questions)
            {
                Assert.True(RunUntil(() => Shows("CourseQuestionTypePopup(Clone)"), 30));
                // The type views are zero-based clones, so type 7 selects qTypeView(Clone)[6].
                Do("click qTypeView(Clone)[" + (type - 1) + "].OnSelect");
                Assert.True(RunUntil(() => !Shows("CourseQuestionTypePopup(Clone)")));
                // The title is typed only when a refusal is expected. The save then checks that an
                // answer is still required, and the popup is closed before answering.
                if (refusal != null)
                {
                    Do("type Board.puzzleDescriptionInput " + title);
                    Do("click CourseQuestionCreationWindow.OnSaveClicked");
                    Assert.True(RunUntil(() => Shows(refusal)));
                    Do("click InformationPopup.OnButtonClick");
                    Assert.True(RunUntil(() => !Shows("InformationPopup(Clone)")));
                }
                foreach (string command in answer)
                {
                    Do(command);
                }
                Do("click CourseQuestionCreationWindow.OnSaveClicked");
                // The success message names the file created earlier in this test.
                Assert.True(RunUntil(() => Shows("Question Successfully Uploaded to\n'Forks'.")));
                // The trailing comma in "type":N, keeps type 1 from matching a line for type 10 or
                // 11.
                Assert.True(ServerPrinted(line => line.StartsWith("<- ") && line.Contains("\"messageId\":1700016") && line.Contains("\"type\":" + type + ",")));
                Do("click ConfirmationPopup.OnYesClick");
            }
        }

        [Fact]
        public void CoachListsEditsAndReplacesFilesQuestions()
        {
            // Opens the folder at 01 and its file, which already holds two theory questions; both
            // are awaited by their titles.
            OpenCourses("&u=alice@example.com&p=alice123");
            Assert.True(RunUntil(() => Shows("[TextMeshProUGUI: \"Courses\"]")));
            Do("click CourseListPopup.ShowFolders 01");
            Do("click CourseFile.ClickedOnMe");
            Assert.True(RunUntil(() => Shows("<b>Theory :</b> Rook behind the passed pawn") && Shows("<b>Theory :</b> Cut off the king")));

            // Opens the first question in its editor; both its title and its theory text must be
            // loaded before the title is changed.
            Do("click PGNLinkPrefab.OnCompletedGameClick");
            Assert.True(RunUntil(() => Shows("puzzleDescriptionInput [InputField: \"Rook behind the passed pawn\"]")
                && Shows("theoryField [InputField: \"Put the rook behind the passed pawn.\"]"), 30));
            Do("type Board.puzzleDescriptionInput Rook behind the passer");
            Do("click CourseQuestionCreationWindow.OnSaveClicked");
            Assert.True(RunUntil(() => Shows("Question Updated Successfully.")));
            Do("click InformationPopup.OnButtonClick");
            // After the update is acknowledged, the list is awaited with the new title, which
            // shows the edit reached it.
            Assert.True(RunUntil(() => Shows("<b>Theory :</b> Rook behind the passer") && Shows("PGNListPopup(Clone)"), 30));

            // the list saved without its first question
            Do("click PGNLinkPrefab.OnPGNSelect");
            // Saving the list asks whether to replace the data. After confirming, the file is
            // reopened to check that only the other question remains.
            Do("click PGNListPopup.OnSaveClick");
            Assert.True(RunUntil(() => Shows("Replace Data?")));
            Do("click ConfirmationPopup.OnYesClick");
            Assert.True(RunUntil(() => !Shows("PGNListPopup(Clone)")));
            Do("click CourseFile.ClickedOnMe");
            Assert.True(RunUntil(() => Shows("<b>Theory :</b> Cut off the king") && !Shows("Rook behind the passer")));

            // assigned to Batch A, whose student online gets his course anew; then unassigned
            using SocketPlayer bob = new SocketPlayer(Server.Port, "bob@example.com", "bob12345");
            Do("click PGNLinkPrefab.OnAssignedClick");
            Assert.True(RunUntil(() => Shows("groupName [Text: \"Batch A\"]")));
            // The same batch row toggles: this click assigns the file, and the second click below
            // unassigns it.
            Do("click GroupSelectionRow(Clone)[1].OnRowClick");
            Assert.True(RunUntil(() => Shows("messageText [Text: \"Assigned Successfully\"]") && Shows("<b>Assigned to :</b>  Batch A")));
            // Waits for the course message flagged as a live update, skipping others with the same
            // id. Its file list must show the file with one assigned question, the one left after
            // the replace.
            JObject course = bob.WaitFor(1700003, m => (bool)m["isLiveUpdate"]);
            Assert.Contains(course["fileList"], n => (string)n["nodeName"] == "Rook Endings" && (int)n["questionsAssigned"] == 1);
            Do("click GroupSelectionRow(Clone)[1].OnRowClick");
            Assert.True(RunUntil(() => Shows("messageText [Text: \"Unassigned from the batch\"]")));
            // The server must have logged a line with that message id for group 2.
            Assert.True(ServerPrinted(line => line.StartsWith("<- ") && line.Contains("\"messageId\":1700047") && line.Contains("\"selectedGroupId\":2")));
        }

        [Fact]
        public void StudentSeesAssignedQuestionsInMyCourse()
        {
            OpenCourses("&u=bob@example.com&p=bob12345");
            // For the student, the link text reads My Course instead of showing the coach's
            // database.
            Assert.True(RunUntil(() => Shows("linkText [TextMeshProUGUI: \"/ My Course\"]") && Shows("[TextMeshProUGUI: \"Openings\"]")));
            Do("click CourseListPopup.ShowFolders 00");
            // Waits for the file row and its count ending in / 2 before opening it; the list must
            // reach Q3 so that every row is built.
            Assert.True(RunUntil(() => Shows("[TextMeshProUGUI: \"First Moves\"]") && Shows(" / 2\"]")));
            Do("click CourseFile.ClickedOnMe");
            Assert.True(RunUntil(() => Shows("headerText [Text: \"First Moves\"]") && Shows("questionNumber [Text: \"Q3:\"]")));
            // the third question is not assigned to the student's batches: locked
            string[] rows = Host.Program.Show().Split("StudentQuestionRow(Clone)");
            Assert.DoesNotContain("lockState", rows[1]);
            Assert.Contains("lockState", rows[2]);
        }

        [Fact]
        public void StudentAnswersWrongThenRightAndGetsScore()
        {
            OpenCourses("&u=bob@example.com&p=bob12345");
            Assert.True(RunUntil(() => Shows("[TextMeshProUGUI: \"Openings\"]")));
            Do("click CourseListPopup.ShowFolders 00");
            Do("click CourseFile.ClickedOnMe");
            Assert.True(RunUntil(() => Shows("questionNumber [Text: \"Q1:\"]")));
            Do("click StudentQuestionRow.OnSolveClick");
            Assert.True(RunUntil(() => Shows("YesNoAnswerWindow(Clone)"), 30));

            // The yes/no question is answered false first, which must be refused as wrong, and
            // then true; the Solve Next button shows that another question follows.
            Do("click YesNoAnswerWindow.OnOptionSelect false");
            Do("click YesNoAnswerWindow.OnSubmitClick");
            Assert.True(RunUntil(() => Shows("You have given a wrong answer.")));
            Do("click InformationPopup.OnButtonClick");
            Do("click YesNoAnswerWindow.OnOptionSelect true");
            Do("click YesNoAnswerWindow.OnSubmitClick");
            Assert.True(RunUntil(() => Shows("Your answer has been submitted.") && Shows("customYesText [Text: \"Solve Next\"]")));
            Do("click ConfirmationPopup.OnYesClick");

            // The next question is a multiple choice whose first option reads h4. Selecting the
            // answerOption row is wrong and the first answerOption clone is right; Finish marks
            // the last question.
            Assert.True(RunUntil(() => Shows("optionInput [InputField: \"h4\"]"), 30));
            Do("click answerOption.OnSelectButtonClick");
            Do("click MultipleChoiceAnswerWindow.OnSubmitClick");
            Assert.True(RunUntil(() => Shows("You have given a wrong answer.")));
            Do("click InformationPopup.OnButtonClick");
            Do("click answerOption(Clone)[0].OnSelectButtonClick");
            Do("click MultipleChoiceAnswerWindow.OnSubmitClick");
            Assert.True(RunUntil(() => Shows("Your answer has been submitted.") && Shows("buttonText [Text: \"Finish\"]")));
            Do("click InformationPopup.OnButtonClick");

            // back in the course: both scored, the file shows them solved
            Assert.True(RunUntil(() => Shows("questionCountText [TextMeshProUGUI: \"2 / 2\"]")
                && Host.Program.Show().Split("scoreHeader [Text: \"Score\"]").Length == 3, 30));

            // the other types, one after the other: read, marked, identified, counted, written, played, moved, told apart, watched
            Do("click CourseListPopup.ShowFolders 0");
            Assert.True(RunUntil(() => Shows("CourseFile(Clone)\n              nameText [TextMeshProUGUI: \"Practice\"]")));
            Do("click CourseFile(Clone).ClickedOnMe");
            Assert.True(RunUntil(() => Shows("headerText [Text: \"Practice\"]") && Shows("questionNumber [Text: \"Q7:\"]")));
            Do("click StudentQuestionRow.OnSolveClick");
            (string window, string[] wrong, string refusal, string[] right)[] questions =
            {
                ("TheoryAnswerWindow", null, null, new string[0]),
                ("MarkOnTheBoardAnswerWindow", new[] { "click Square(Clone)[0].PointerClick" }, "You have given a wrong answer.",
                    new[] { "click Square(Clone)[0].PointerClick", "click Square(Clone)[27].PointerClick", "click Square(Clone)[28].PointerClick" }),
                ("IdentifyChessmenAnswerWindow", new[] { "click pieceNameListHolder/notationButton.OnNotationSelect" }, "Please select the Chessmen Value.",
                    new[] { "click pieceNameListHolder/notationButton(Clone)[0].OnNotationSelect", "click pieceRepresentationListHolder/notationButton(Clone)[0].OnNotationSelect",
                        "click pieceValueListHolder/notationButton(Clone)[1].OnNotationSelect" }),
                ("RelativeValueAnswerWindow", new[] { "type RelativeValueAnswerWindow.whiteValue 40", "type RelativeValueAnswerWindow.blackValue 39" }, "Invalid White's Value.",
                    new[] { "type RelativeValueAnswerWindow.whiteValue 39" }),
                ("WriteBoardNotationAnswerWindow", new[] { "click filesButtonHolder/notationButton(Clone)[2].OnNotationSelect",
                    "click ranksButtonHolder/notationButton(Clone)[2].OnNotationSelect" }, "You have given a wrong answer.",
                    new[] { "click notationAnswer.OnBackDeleteClick", "click notationAnswer.OnBackDeleteClick",
                        "click filesButtonHolder/notationButton(Clone)[3].OnNotationSelect", "click ranksButtonHolder/notationButton(Clone)[2].OnNotationSelect" }),
                ("PuzzleAnswerWindow", null, null, new[] { "click pawnsLayer/SinglePawn(Clone)[20].MouseDown", "click Square(Clone)[28].PointerClick" }),
                // the white moves: half the line refused (and kept as a variation, deleted), the whole line saved as the window asks
                ("PuzzleAnswerWindow", new[] { "click pawnsLayer/SinglePawn(Clone)[20].MouseDown", "click Square(Clone)[28].PointerClick" }, "You have given a wrong answer.",
                    new[] { "click PuzzleVariationPanel(Clone).OnRemoveClick", "click ConfirmationPopup.OnYesClick", "click pawnsLayer/SinglePawn(Clone)[20].MouseDown",
                        "click Square(Clone)[28].PointerClick", "click pawnsLayer/SinglePawn(Clone)[19].MouseDown", "click Square(Clone)[27].PointerClick",
                        "click PuzzleVariationPanel(Clone).OnSaveClick" }),
                ("PuzzleAnswerWindow", new[] { "click boardView.OnRightAnswer true" }, "You have given a wrong answer.", new[] { "click boardView(Clone).OnRightAnswer true" }),
                ("VideoAnswerWindow", null, null, new string[0]),
            };
            // number counts the entries from 1, so each window must show its question text
            // starting with that number and a colon.
            int number = 0;
            foreach ((string window, string[] wrong, string refusal, string[] right) in questions)
            {
                number++;
                Assert.True(RunUntil(() => Shows(window + "(Clone)") && Shows("puzzleQuestionText [Text: \"" + number + ": "), 30));
                // as a player would, after the board has settled
                float settled = UnityEngine.Time.time + 0.5f;
                Assert.True(RunUntil(() => UnityEngine.Time.time >= settled));
                if (wrong != null)
                {
                    foreach (string command in wrong)
                    {
                        Do(command);
                    }
                    // The wrong attempt is submitted through the window's own submit method and
                    // must raise the expected refusal, which is dismissed before the right
                    // commands run.
                    Do("click " + window + ".OnSubmitClick");
                    Assert.True(RunUntil(() => Shows(refusal)));
                    Do("click InformationPopup.OnButtonClick");
                    Assert.True(RunUntil(() => !Shows("InformationPopup(Clone)")));
                }
                foreach (string command in right)
                {
                    Do(command);
                }
                Do("click " + window + ".OnSubmitClick");
                Assert.True(RunUntil(() => Shows("Your answer has been submitted.")));
                // The video window reports success in an information popup; every other window
                // asks to go on through a confirmation.
                Do(window == "VideoAnswerWindow" ? "click InformationPopup.OnButtonClick" : "click ConfirmationPopup.OnYesClick");
                // Waiting for the message to go away keeps the next pass from matching the one
                // just dismissed.
                Assert.True(RunUntil(() => !Shows("Your answer has been submitted.")));
            }
            // All nine must be counted as solved, and the server must have logged a line with
            // isValid false for that message id.
            Assert.True(RunUntil(() => Shows("questionCountText [TextMeshProUGUI: \"9 / 9\"]"), 30));
            Assert.True(ServerPrinted(line => line.StartsWith("-> ") && line.Contains("\"messageId\":1700042") && line.Contains("\"isValid\":false")));
        }

        [Fact]
        public void CoachAndStudentDiscussSubmittedAnswers()
        {
            // the student answers and opens the discussion from another client
            using SocketPlayer bob = new SocketPlayer(Server.Port, "bob@example.com", "bob12345");
            // The student answers through the socket before the coach starts. Each request waits
            // for its reply id, and the submit reply must report success.
            bob.Send(new JObject { ["messageId"] = 1700025, ["qID"] = 6 });
            bob.WaitFor(1700026);
            bob.Send(new JObject { ["messageId"] = 1700032, ["qID"] = 6, ["fileID"] = 7, ["submitType"] = 2, ["answer"] = new JArray(new JObject { ["moveNames"] = "Y" }) });
            Assert.True((bool)bob.WaitFor(1700033)["success"]);
            bob.Send(new JObject { ["messageId"] = 1700028, ["qID"] = 6 });
            bob.WaitFor(1700039);

            // The coach then opens the folder, the file and the statistics of the back rank
            // question.
            OpenCourses("&u=alice@example.com&p=alice123");
            Assert.True(RunUntil(() => Shows("[TextMeshProUGUI: \"Courses\"]")));
            Do("click CourseListPopup.ShowFolders 0");
            Do("click CourseFile.ClickedOnMe");
            Assert.True(RunUntil(() => Shows("Is the back rank weak without an escape square?")));
            Do("click PGNLinkPrefab.OnStatisticsClick");
            // The chat shows the student's submitted answer, which begins with the Y sent as
            // moveNames.
            Assert.True(RunUntil(() => Shows("TeamGameChat(Clone)") && Shows("fullText [Text: \"Y"), 30));

            // A chat line from the student's socket must appear in the coach's open chat without
            // reopening it.
            bob.Send(new JObject { ["messageId"] = 1700040, ["qID"] = 6, ["chatMessage"] = "Luft saves the king" });
            Assert.True(RunUntil(() => Shows("message [Text: \"Luft saves the king\"]")));
            Do("type TextEnter.chatInput Right, play h3 in time");
            Do("click TextEnter.OnSendButtonClick");
            // The coach's reply must reach the student's socket with the coach account's display
            // name as chatOwner; the filter picks that reply from among messages with the same id.
            Assert.Equal("Alice Coach", (string)bob.WaitFor(1700038, m => (string)m["chatMessage"] == "Right, play h3 in time")["chatOwner"]["name"]);
        }

        [Fact]
        public void CoachSeesFolderAndFileDashboardsOfBatch()
        {
            OpenCourses("&u=alice@example.com&p=alice123");
            Assert.True(RunUntil(() => Shows("[TextMeshProUGUI: \"Courses\"]")));
            Do("click CourseListPopup.ShowFolders 00");
            Do("click CourseListPopup.OnProgressClick");
            // The dashboard first shows the default batch, which lists a student outside Batch A.
            Assert.True(RunUntil(() => Shows("batchText [TextMeshProUGUI: \"Batch : ChessEra Academy\"]") && Shows("studentName [TextMeshProUGUI: \"Carol Student\"]")));

            // Selecting Batch A from the batch list narrows the view to its single student.
            Do("click QuestionBatchesView.OnQuestionBatchClick");
            Do("click listItem(Clone).OnSelect");
            Assert.True(RunUntil(() => Shows("batchText [TextMeshProUGUI: \"Batch : Batch A\"]") && Shows("totalStudentsText [TextMeshProUGUI: \"1\"]")
                && Shows("studentName [TextMeshProUGUI: \"Bob Student\"]") && !Shows("Carol Student")));

            // the file's questions assigned to the batch, each with the student's progress
            Do("click CourseDashboardPopup(Clone)/BasePopupPrefab(Clone)/popupView/CourseFile.ClickedOnMe");
            Assert.True(RunUntil(() => Shows("questionText [TextMeshProUGUI: \"Is 1.e4 a good first move?\"]")
                && Shows("questionText [TextMeshProUGUI: \"Which pawn move opens lines for the bishop and the queen?\"]") && Shows("DashboardAnswerView(Clone)")));
            // A question from the file that is not assigned to Batch A must not appear anywhere in
            // the scene dump.
            Assert.DoesNotContain("The centre", Host.Program.Show());
        }
    }
}
