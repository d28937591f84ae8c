// Game server stand-in (not rebuilt), courses: the coach's database tree, questions, assignments to batches, answers, scores, discussion, dashboards: answers computed from the requests and data.json.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Program
    {
        private static readonly Dictionary<int, Handler> courseHandlers = new Dictionary<int, Handler>()
        {
            { 1700002, OnMyDBStructureRequest },
            { 1700004, OnAddNewNodeRequest },
            { 1700006, OnUpdateNodeRequest },
            { 1700008, OnDeleteNodeRequest },
            { 1700012, OnCoachCourseQuestionListRequest },
            { 1700014, OnUpdateCourseQuestionListRequest },
            { 1700016, OnAppendCourseQuestionRequest },
            { 1700018, OnEditCourseQuestionRequest },
            { 1700045, OnAssignCourseQuestionRequest },
            { 1700047, OnUnassignCourseQuestionRequest },
            { 1700022, OnStudentCourseQuestionListRequest },
            { 1700025, OnSolveCourseQuestionRequest },
            { 1700034, OnTryingCourseAnswerRequest },
            { 1700032, OnSubmitCourseAnswerRequest },
            { 1700035, OnGetCourseScoreCalculation },
            { 1700028, OnDiscussCourseQuestionRequest },
            { 1700040, OnSendCourseChat },
            { 1700041, OnSendCourseChat },
            { 1700052, OnFileDashboardRequest },
            { 1700054, OnFolderDashboardRequest },
        };

        #region Database tree

        // MyDBStructureResponse: a coach's own nodes ("0" is the course folder); a student's "My Course" ("0") with
        // the course nodes of the coaches of the student's batches, those with nothing assigned to the student locked
        private static List<JObject> OnMyDBStructureRequest(Connection connection, JObject request)
        {
            return One(DBStructure((long)request["playerId"], request, (bool?)request["isLiveUpdate"] ?? false));
        }

        private static JObject DBStructure(long playerId, JObject request, bool isLiveUpdate)
        {
            JObject response = NewMessage(1700003, request);
            response["isLiveUpdate"] = isLiveUpdate;
            JArray fileList = new JArray();
            if (IsCoach(playerId))
            {
                foreach (JObject node in CourseNodes().Where(n => (long)n["ownerId"] == playerId))
                {
                    fileList.Add(NodeMessage(node, request, playerId));
                }
            }
            else
            {
                JObject myCourse = new JObject { ["fileID"] = 0, ["nodeName"] = "My Course", ["path"] = "0", ["fileType"] = 0 };
                fileList.Add(NodeMessage(myCourse, request, playerId));
                List<long> coaches = PlayerBatches(playerId).SelectMany(g => ((JArray)g["adminList"]).Select(a => (long)a)).Distinct().ToList();
                foreach (JObject node in CourseNodes().Where(n => coaches.Contains((long)n["ownerId"]) && ((string)n["path"]).StartsWith("0") && (string)n["path"] != "0"))
                {
                    fileList.Add(NodeMessage(node, request, playerId));
                }
            }
            response["fileList"] = fileList;
            return response;
        }

        // FileStructureNode (1700001) as the player sees it
        private static JObject NodeMessage(JObject node, JObject request, long playerId)
        {
            JObject message = NewMessage(1700001, request);
            message["fileID"] = node["fileID"];
            message["nodeName"] = node["nodeName"];
            message["path"] = node["path"];
            message["fileType"] = node["fileType"];
            bool coach = IsCoach(playerId);
            List<JObject> questions = NodeQuestions(node).ToList();
            List<JObject> assigned = questions.Where(q => coach ? ((JArray)q["sharedGroups"]).Count > 0 : AssignedTo(q, playerId)).ToList();
            message["childCount"] = CourseNodes().Count(n => (long)n["ownerId"] == (long?)node["ownerId"] && ParentPath((string)n["path"]) == (string)node["path"]);
            message["editable"] = coach;
            message["isLocked"] = !coach && (int)node["fileType"] == 0 && (string)node["path"] != "0" && assigned.Count == 0;
            message["totalQuestions"] = (int)node["fileType"] == 1 ? questions.Count : 0;
            message["questionsAssigned"] = (int)node["fileType"] == 1 ? assigned.Count : 0;
            message["questionsSolved"] = (int)node["fileType"] == 1 ? assigned.Count(q => (int?)Solution((long)q["qID"], playerId)?["status"] == 2) : 0;
            // the batches that every question of the file is assigned to
            message["sharedGroups"] = new JArray(questions.Count == 0 ? new long[0]
                : questions.Select(q => ((JArray)q["sharedGroups"]).Select(g => (long)g)).Aggregate((a, b) => a.Intersect(b)).ToArray());
            return message;
        }

        private static List<JObject> OnAddNewNodeRequest(Connection connection, JObject request)
        {
            JObject newNode = (JObject)request["newNode"];
            JObject node = new JObject
            {
                ["fileID"] = CourseNodes().Select(n => (long)n["fileID"]).DefaultIfEmpty(0).Max() + 1,
                ["ownerId"] = request["playerId"],
                ["nodeName"] = newNode["nodeName"],
                ["path"] = newNode["path"],
                ["fileType"] = newNode["fileType"],
            };
            ((JArray)Courses()["nodes"]).Add(node);
            JObject response = NewMessage(1700005, request);
            response["newNode"] = NodeMessage(node, request, (long)request["playerId"]);
            return One(response);
        }

        private static List<JObject> OnUpdateNodeRequest(Connection connection, JObject request)
        {
            JObject node = FindNode((long)request["playerId"], (string)request["node"]["path"]);
            if (node == null)
            {
                return new List<JObject>();
            }
            node["nodeName"] = request["node"]["nodeName"];
            JObject response = NewMessage(1700007, request);
            response["node"] = NodeMessage(node, request, (long)request["playerId"]);
            return One(response);
        }

        // the node with what is under it, their questions and answers
        private static List<JObject> OnDeleteNodeRequest(Connection connection, JObject request)
        {
            long playerId = (long)request["playerId"];
            JObject node = FindNode(playerId, (string)request["node"]["path"]);
            if (node == null)
            {
                return new List<JObject>();
            }
            JObject response = NewMessage(1700009, request);
            response["node"] = NodeMessage(node, request, playerId);
            string path = (string)node["path"];
            foreach (JObject gone in CourseNodes().Where(n => (long)n["ownerId"] == playerId && ((string)n["path"]).StartsWith(path)).ToList())
            {
                foreach (JObject question in CourseQuestions().Where(q => (long)q["fileID"] == (long)gone["fileID"]).ToList())
                {
                    question.Remove();
                }
                gone.Remove();
            }
            return One(response);
        }

        #endregion

        #region Coach's questions

        // the questions a file had before its list was replaced, for the parts of the new list that come appended
        private static readonly Dictionary<long, List<JObject>> replacedQuestions = new Dictionary<long, List<JObject>>();

        private static List<JObject> OnCoachCourseQuestionListRequest(Connection connection, JObject request)
        {
            long playerId = (long)request["playerId"];
            JObject file = CourseNodes().FirstOrDefault(n => (long)n["fileID"] == (long)request["fileID"]);
            if (file == null)
            {
                return new List<JObject>();
            }
            JObject response = NewMessage(1700013, request);
            response["file"] = NodeMessage(file, request, playerId);
            response["courseQuestionList"] = new JArray(NodeQuestions(file).Select(q => CoachQuestionMessage(q, request)));
            return One(response);
        }

        // the first message of a new list: the file's questions become those sent (the rest come appended)
        private static List<JObject> OnUpdateCourseQuestionListRequest(Connection connection, JObject request)
        {
            long fileID = (long)request["fileID"];
            List<JObject> old = CourseQuestions().Where(q => (long)q["fileID"] == fileID).ToList();
            foreach (JObject question in old)
            {
                question.Remove();
            }
            replacedQuestions[fileID] = old;
            AddQuestions(fileID, (JArray)request["courseQuestionList"], old);
            JObject response = NewMessage(1700015, request);
            response["success"] = CourseNodes().Any(n => (long)n["fileID"] == fileID);
            return One(response);
        }

        private static List<JObject> OnAppendCourseQuestionRequest(Connection connection, JObject request)
        {
            long fileID = (long)request["fileID"];
            bool found = CourseNodes().Any(n => (long)n["fileID"] == fileID && (int)n["fileType"] == 1);
            if (found)
            {
                List<JObject> old;
                replacedQuestions.TryGetValue(fileID, out old);
                AddQuestions(fileID, (JArray)request["courseQuestionList"], old ?? new List<JObject>());
            }
            JObject response = NewMessage(1700017, request);
            response["success"] = found;
            return One(response);
        }

        private static List<JObject> OnEditCourseQuestionRequest(Connection connection, JObject request)
        {
            JObject edited = (JObject)request["courseQuestion"];
            JObject question = CourseQuestions().FirstOrDefault(q => (long)q["qID"] == (long)edited["qID"]);
            if (question != null)
            {
                JObject stored = StoredQuestion(edited, (long)question["fileID"], (long)question["qID"], (int)question["indexValue"]);
                stored["sharedGroups"] = question["sharedGroups"];
                question.Replace(stored);
            }
            JObject response = NewMessage(1700019, request);
            response["success"] = question != null;
            return One(response);
        }

        // the questions are kept as sent, numbered in the file; a question sent again keeps its id and batches
        private static void AddQuestions(long fileID, JArray questions, List<JObject> old)
        {
            JArray all = (JArray)Courses()["questions"];
            foreach (JObject sent in questions.Cast<JObject>())
            {
                long qID = (long?)sent["qID"] ?? 0;
                JObject previous = old.FirstOrDefault(q => (long)q["qID"] == qID);
                if (previous == null || CourseQuestions().Any(q => (long)q["qID"] == qID))
                {
                    qID = CourseQuestions().Select(q => (long)q["qID"]).DefaultIfEmpty(0).Max() + 1;
                }
                JObject stored = StoredQuestion(sent, fileID, qID, CourseQuestions().Count(q => (long)q["fileID"] == fileID) + 1);
                if (previous != null)
                {
                    stored["sharedGroups"] = previous["sharedGroups"];
                }
                all.Add(stored);
            }
        }

        private static JObject StoredQuestion(JObject sent, long fileID, long qID, int indexValue)
        {
            JObject stored = (JObject)sent.DeepClone();
            foreach (string field in new[] { "playerId", "appNo", "sessionId", "messageId" })
            {
                stored.Remove(field);
            }
            stored["qID"] = qID;
            stored["fileID"] = fileID;
            stored["indexValue"] = indexValue;
            stored["sharedGroups"] = new JArray();
            return stored;
        }

        // CoachCourseQuestion (1700011)
        private static JObject CoachQuestionMessage(JObject question, JObject request)
        {
            JObject message = NewMessage(1700011, request);
            message.Merge(question.DeepClone());
            return message;
        }

        #endregion

        #region Batches

        private static List<JObject> OnAssignCourseQuestionRequest(Connection connection, JObject request)
        {
            return AssignToBatch(request, 1700046, true);
        }

        private static List<JObject> OnUnassignCourseQuestionRequest(Connection connection, JObject request)
        {
            return AssignToBatch(request, 1700048, false);
        }

        // the questions of a folder (fileType 0), a file (1) or the list (2) given to or taken from a batch; its
        // students' course lists are brought up to date
        private static List<JObject> AssignToBatch(JObject request, int responseId, bool assign)
        {
            long playerId = (long)request["playerId"];
            long groupId = (long)request["selectedGroupId"];
            JObject group = ((JArray)data["chatGroups"]).Cast<JObject>().FirstOrDefault(g => (long)g["groupId"] == groupId);
            List<JObject> questions;
            switch ((int)request["fileType"])
            {
                case 0:
                    JObject folder = FindNode(playerId, (string)request["folderPath"]);
                    questions = folder != null ? NodeQuestions(folder).ToList() : new List<JObject>();
                    break;
                case 1:
                    questions = CourseQuestions().Where(q => (long)q["fileID"] == (long)request["fileID"]).ToList();
                    break;
                default:
                    List<long> ids = ((JArray)request["idList"] ?? new JArray()).Select(i => (long)i).ToList();
                    questions = CourseQuestions().Where(q => ids.Contains((long)q["qID"])).ToList();
                    break;
            }
            bool success = group != null && questions.Count > 0;
            if (success)
            {
                foreach (JObject question in questions)
                {
                    JArray shared = (JArray)question["sharedGroups"];
                    JToken present = shared.FirstOrDefault(g => (long)g == groupId);
                    if (assign && present == null)
                    {
                        shared.Add(groupId);
                        question["assignedTime"] = Now();
                    }
                    else if (!assign && present != null)
                    {
                        present.Remove();
                    }
                }
                foreach (long member in ((JArray)group["members"]).Select(m => (long)m).Where(m => m != playerId))
                {
                    string sessionId;
                    sessions.TryGetValue(member, out sessionId);
                    SendTo(member, DBStructure(member, new JObject { ["playerId"] = member, ["appNo"] = request["appNo"], ["sessionId"] = sessionId ?? "" }, true));
                }
            }
            JObject response = NewMessage(responseId, request);
            response["success"] = success;
            return One(response);
        }

        #endregion

        #region Student's course

        // the file's questions, those not assigned to the student locked, each with the student's solution
        private static List<JObject> OnStudentCourseQuestionListRequest(Connection connection, JObject request)
        {
            long playerId = (long)request["playerId"];
            JObject file = CourseNodes().FirstOrDefault(n => (long)n["fileID"] == (long)request["fileID"]);
            if (file == null)
            {
                return new List<JObject>();
            }
            JObject response = NewMessage(1700023, request);
            response["file"] = NodeMessage(file, request, playerId);
            response["questionList"] = new JArray(NodeQuestions(file).Select(q => QuestionListItem(q, playerId, request)));
            return One(response);
        }

        // picked: the question with the student's solution, its pick time kept
        private static List<JObject> OnSolveCourseQuestionRequest(Connection connection, JObject request)
        {
            long playerId = (long)request["playerId"];
            JObject question = CourseQuestions().FirstOrDefault(q => (long)q["qID"] == (long)request["qID"]);
            if (question == null || !AssignedTo(question, playerId))
            {
                return new List<JObject>();
            }
            JObject solution = MySolution(question, playerId);
            if ((int)solution["status"] == 0)
            {
                solution["status"] = 1;
                solution["pickTime"] = Now();
            }
            JObject response = NewMessage(1700026, request);
            response["question"] = CourseQuestionMessage(question, playerId, request);
            return One(response);
        }

        // an answer being tried: valid when it is (the start of) a right answer; a wrong one counts as a wrong attempt
        private static List<JObject> OnTryingCourseAnswerRequest(Connection connection, JObject request)
        {
            long playerId = (long)request["playerId"];
            JObject question = CourseQuestions().FirstOrDefault(q => (long)q["qID"] == (long)request["qID"]);
            JObject trying = request["tryingAnswer"] as JObject;
            if (question == null || trying == null)
            {
                return new List<JObject>();
            }
            JObject right = RightAnswers(question).FirstOrDefault(a => Matches(question, a, trying, true));
            if (right == null)
            {
                ((JArray)MySolution(question, playerId)["wrongAttempts"]).Add(Variation(trying, request));
            }
            JObject response = NewMessage(1700042, request);
            response["qID"] = question["qID"];
            response["isValid"] = right != null;
            string tried = ((string)trying["moveNames"] ?? "").Trim();
            int type = (int)question["type"];
            string[] rest = right == null || !(type == 7 || type == 8 || type == 10) ? new string[0] : ((string)right["moveNames"] ?? "").Substring(Math.Min(tried.Length, ((string)right["moveNames"] ?? "").Length))
                .Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            response["bestMove"] = rest.Length > 0 ? rest[0] : "";
            return One(response);
        }

        // submitted (2): scored when right, else a wrong attempt; saved (1): kept as the student's answer
        private static List<JObject> OnSubmitCourseAnswerRequest(Connection connection, JObject request)
        {
            long playerId = (long)request["playerId"];
            JObject question = CourseQuestions().FirstOrDefault(q => (long)q["qID"] == (long)request["qID"]);
            JObject response = NewMessage(1700033, request);
            response["qID"] = request["qID"];
            response["fileID"] = request["fileID"];
            response["submitType"] = request["submitType"];
            response["nextQID"] = 0;
            if (question == null || !AssignedTo(question, playerId))
            {
                response["success"] = false;
                return One(response);
            }
            JObject solution = MySolution(question, playerId);
            List<JObject> answer = ((request["answer"] as JArray) ?? new JArray()).Cast<JObject>().ToList();
            // a puzzle's variations are all taken when submitted, the wrong ones as wrong attempts
            if ((int)question["type"] == 10 && answer.Count > 0 && (int)request["submitType"] == 2)
            {
                foreach (JObject wrong in answer.Where(a => !IsRightAnswer(question, new List<JObject> { a })).ToList())
                {
                    ((JArray)MySolution(question, playerId)["wrongAttempts"]).Add(Variation(wrong, request));
                    answer.Remove(wrong);
                }
            }
            bool right = IsRightAnswer(question, answer);
            if ((int)request["submitType"] == 2 && (int)solution["status"] != 2)
            {
                if (right)
                {
                    solution["status"] = 2;
                    solution["submitTime"] = Now();
                    solution["submittedVariations"] = new JArray(answer.Select(a => Variation(a, request)));
                    foreach (JObject variation in (JArray)solution["submittedVariations"])
                    {
                        variation["isValid"] = true;
                    }
                    solution["myScore"] = Score(question, solution);
                }
                else
                {
                    foreach (JObject wrong in answer)
                    {
                        ((JArray)solution["wrongAttempts"]).Add(Variation(wrong, request));
                    }
                }
            }
            else if ((int)request["submitType"] == 1)
            {
                solution["submittedVariations"] = new JArray(answer.Select(a => Variation(a, request)));
            }
            response["success"] = right || (int)request["submitType"] != 2;
            JObject next = CourseQuestions().Where(q => (long)q["fileID"] == (long)question["fileID"] && (int)q["indexValue"] > (int)question["indexValue"]
                && AssignedTo(q, playerId) && (int?)Solution((long)q["qID"], playerId)?["status"] != 2).OrderBy(q => (int)q["indexValue"]).FirstOrDefault();
            response["nextQID"] = next != null ? next["qID"] : 0;
            return One(response);
        }

        private static List<JObject> OnGetCourseScoreCalculation(Connection connection, JObject request)
        {
            JObject calculation = (JObject)Courses()["scoreCalculation"];
            JObject response = NewMessage(1700036, request);
            response["pickTimeList"] = calculation["pickTimeList"];
            response["pickTimeBonusList"] = calculation["pickTimeBonusList"];
            response["scoreCalculationList"] = new JArray(Enumerable.Range(0, 12).Select(type =>
            {
                JObject item = NewMessage(1700037, request);
                item["questionType"] = type;
                item["scoreCalculation"] = new JArray(((JArray)calculation["difficultyList"]).Cast<JObject>().Select(d =>
                {
                    JObject rating = NewMessage(1100055, request);
                    rating.Merge(d.DeepClone());
                    return rating;
                }));
                return item;
            }));
            return One(response);
        }

        // the score as ScoreCalculationDetailsPopup explains it: right answers, wrong attempts, time taken, pick time
        private static int Score(JObject question, JObject solution)
        {
            JObject calculation = (JObject)Courses()["scoreCalculation"];
            JObject rating = ((JArray)calculation["difficultyList"]).Cast<JObject>().First(d => (int)d["difficultyLevel"] == Math.Max(1, (int?)question["difficulty"] ?? 1));
            int score = ((JArray)solution["submittedVariations"]).Count * (int)rating["correctVariation"]
                + ((JArray)solution["wrongAttempts"]).Count * (int)rating["wrontAttempt"];
            score += Bonus((JArray)rating["timeList"], (JArray)rating["timeBonusList"], (long)solution["submitTime"] - (long)solution["pickTime"]);
            score += Bonus((JArray)calculation["pickTimeList"], (JArray)calculation["pickTimeBonusList"], (long)solution["pickTime"] - AssignedTime(question));
            return score;
        }

        private static int Bonus(JArray times, JArray bonuses, long time)
        {
            for (int i = 0; i < times.Count - 1; i++)
            {
                if (time <= (long)times[i])
                {
                    return (int)bonuses[i];
                }
            }
            return (int)bonuses[bonuses.Count - 1];
        }

        // Theory and Video are read or watched; the others are right when each answer given is one of the right ones
        private static bool IsRightAnswer(JObject question, List<JObject> answer)
        {
            int type = (int)question["type"];
            if (type == 0 || type == 1)
            {
                return true;
            }
            return answer.Count > 0 && answer.All(a => RightAnswers(question).Any(r => Matches(question, r, a, false)));
        }

        private static IEnumerable<JObject> RightAnswers(JObject question)
        {
            return ((JArray)question["answerList"]).Cast<JObject>().Where(a => (bool?)a["isValid"] ?? false);
        }

        // moves may be the start of the right line while trying; marked squares are a set (while trying, one of them);
        // Identify Chessmen and Relative Value compare each part given (all of them when submitted)
        private static bool Matches(JObject question, JObject right, JObject given, bool trying)
        {
            string rightNames = ((string)right["moveNames"] ?? "").Trim();
            string givenNames = ((string)given["moveNames"] ?? "").Trim();
            int type = (int)question["type"];
            if (type == 7 || type == 8 || type == 10)
            {
                return trying ? givenNames.Length > 0 && rightNames.StartsWith(givenNames) : rightNames == givenNames;
            }
            if (type == 4 && trying)
            {
                return givenNames.Length > 0 && rightNames.Split(' ').Any(n => n.StartsWith(givenNames));
            }
            if (type == 5)
            {
                string[] rightSquares = rightNames.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                string[] givenSquares = givenNames.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                return givenSquares.Length > 0 && givenSquares.All(rightSquares.Contains) && (trying || givenSquares.Length == rightSquares.Length);
            }
            if (type == 6 || type == 9)
            {
                string[] parts = type == 6 ? new[] { "moveNames", "moveNotations", "variationName" } : new[] { "moveNames", "moveNotations" };
                return parts.All(part => (trying && string.IsNullOrEmpty((string)given[part]))
                    || string.Equals(((string)right[part] ?? "").Trim(), ((string)given[part] ?? "").Trim(), StringComparison.OrdinalIgnoreCase));
            }
            return string.Equals(rightNames, givenNames, StringComparison.OrdinalIgnoreCase);
        }

        // CourseQuestion (1700030) as the student sees it
        private static JObject CourseQuestionMessage(JObject question, long playerId, JObject request)
        {
            JObject message = NewMessage(1700030, request);
            foreach (string field in new[] { "title", "hint", "rotateBoard", "selectedSquares", "fen", "puzzleResult", "pgn", "arrowList", "answerList", "courseSelectedSquare" })
            {
                message[field] = question[field]?.DeepClone();
            }
            message["questionItem"] = QuestionListItem(question, playerId, request);
            message["sharedBatches"] = new JArray(PlayerBatches(playerId).Select(g => (long)g["groupId"]).Where(g => ((JArray)question["sharedGroups"]).Any(s => (long)s == g)));
            return message;
        }

        // CourseQuestionListItem (1700024)
        private static JObject QuestionListItem(JObject question, long playerId, JObject request)
        {
            List<long> participants = Participants(question);
            JObject item = NewMessage(1700024, request);
            item["qID"] = question["qID"];
            item["fileID"] = question["fileID"];
            item["indexValue"] = question["indexValue"];
            item["type"] = question["type"];
            item["difficulty"] = question["difficulty"];
            item["isLocked"] = !AssignedTo(question, playerId);
            item["totalParticipants"] = participants.Count;
            item["solvingParticipants"] = participants.Count(p => Solution((long)question["qID"], p) != null);
            JObject solution = Solution((long)question["qID"], playerId);
            item["totalScore"] = solution != null ? solution["myScore"] : 0;
            item["mySolution"] = PlayerCourseMessage(question, playerId, request);
            return item;
        }

        // PlayerCourse (1700031): publishTime is how long the question waited to be picked (till now while unpicked)
        private static JObject PlayerCourseMessage(JObject question, long playerId, JObject request)
        {
            JObject solution = Solution((long)question["qID"], playerId);
            JObject message = PlayerMessage(playerId, 1700031, request);
            int status = solution != null ? (int)solution["status"] : 0;
            message["status"] = status;
            message["myScore"] = solution != null ? solution["myScore"] : 0;
            message["publishTime"] = Math.Max(0, (status > 0 ? (long)solution["pickTime"] : Now()) - AssignedTime(question));
            message["timeTaken"] = status == 0 ? 0 : (status == 2 ? (long)solution["submitTime"] : Now()) - (long)solution["pickTime"];
            message["wrongAttempts"] = solution != null ? solution["wrongAttempts"].DeepClone() : new JArray();
            message["submittedVariations"] = solution != null ? solution["submittedVariations"].DeepClone() : new JArray();
            return message;
        }

        // CourseAnswerVariation (1700010)
        private static JObject Variation(JObject answer, JObject request)
        {
            JObject message = NewMessage(1700010, request);
            foreach (string field in new[] { "moveNames", "moveNotations", "variationName" })
            {
                message[field] = answer[field];
            }
            message["isValid"] = (bool?)answer["isValid"] ?? false;
            return message;
        }

        private static JObject MySolution(JObject question, long playerId)
        {
            JObject solution = Solution((long)question["qID"], playerId);
            if (solution == null)
            {
                solution = new JObject
                {
                    ["qID"] = question["qID"],
                    ["playerId"] = playerId,
                    ["status"] = 0,
                    ["myScore"] = 0,
                    ["wrongAttempts"] = new JArray(),
                    ["submittedVariations"] = new JArray(),
                };
                ((JArray)Courses()["solutions"]).Add(solution);
            }
            return solution;
        }

        // the students of the batches the question is assigned to
        private static List<long> Participants(JObject question)
        {
            return ((JArray)data["chatGroups"]).Cast<JObject>().Where(g => ((JArray)question["sharedGroups"]).Any(s => (long)s == (long)g["groupId"]))
                .SelectMany(g => ((JArray)g["members"]).Select(m => (long)m)).Distinct().Where(m => !IsCoach(m)).ToList();
        }

        private static readonly long serverStart = Now();

        private static long AssignedTime(JObject question)
        {
            return (long?)question["assignedTime"] ?? serverStart;
        }

        #endregion

        #region Discussion

        // the players who opened a question's discussion, told of its chats
        private static readonly Dictionary<long, HashSet<long>> discussing = new Dictionary<long, HashSet<long>>();

        // the question's owner or a student who submitted an answer: the answers submitted, who submitted each, the
        // participants, then the discussion's chats so far
        private static List<JObject> OnDiscussCourseQuestionRequest(Connection connection, JObject request)
        {
            long playerId = (long)request["playerId"];
            JObject question = CourseQuestions().FirstOrDefault(q => (long)q["qID"] == (long)request["qID"]);
            JObject file = question == null ? null : CourseNodes().FirstOrDefault(n => (long)n["fileID"] == (long)question["fileID"]);
            bool owner = file != null && (long)file["ownerId"] == playerId;
            if (question == null || !(owner || (int?)Solution((long)question["qID"], playerId)?["status"] == 2))
            {
                return new List<JObject>();
            }
            long qID = (long)question["qID"];
            if (!discussing.ContainsKey(qID))
            {
                discussing[qID] = new HashSet<long>();
            }
            discussing[qID].Add(playerId);

            List<JObject> submitted = ((JArray)Courses()["solutions"]).Cast<JObject>().Where(s => (long)s["qID"] == qID && (int)s["status"] == 2).ToList();
            JObject response = NewMessage(1700029, request);
            response["question"] = CourseQuestionMessage(question, playerId, request);
            if (owner)
            {
                response["question"]["sharedBatches"] = question["sharedGroups"].DeepClone();
            }
            response["submittedAnswers"] = new JArray(submitted.SelectMany(s => ((JArray)s["submittedVariations"]).Cast<JObject>().Select(v => new { v, player = (long)s["playerId"] }))
                .GroupBy(a => (string)a.v["moveNames"] ?? "").Select(g =>
                {
                    JObject answer = NewMessage(1700027, request);
                    answer["answer"] = g.First().v.DeepClone();
                    answer["answer"]["isValid"] = true;
                    answer["submittedPlayers"] = new JArray(g.Select(a => a.player).Distinct());
                    return answer;
                }));
            response["participants"] = new JArray(Participants(question).Select(p => PlayerCourseMessage(question, p, request)));
            List<JObject> mine = CourseQuestions().Where(q => (long)q["fileID"] == (long)question["fileID"] && (owner || AssignedTo(q, playerId)))
                .OrderBy(q => (int)q["indexValue"]).ToList();
            int index = mine.FindIndex(q => (long)q["qID"] == qID);
            JObject previous = index > 0 ? mine[index - 1] : null;
            JObject next = index >= 0 && index < mine.Count - 1 ? mine[index + 1] : null;
            response["prevQuesID"] = previous != null ? previous["qID"] : 0;
            response["prevQuesSolved"] = previous != null && (owner || (int?)Solution((long)previous["qID"], playerId)?["status"] == 2);
            response["nextQuesID"] = next != null ? next["qID"] : 0;
            response["nextQuesSolved"] = next != null && (owner || (int?)Solution((long)next["qID"], playerId)?["status"] == 2);

            JObject chatList = NewMessage(1700039, request);
            chatList["chatList"] = new JArray(((JArray)Courses()["chats"]).Cast<JObject>().Where(c => (long)c["sourceID"] == qID)
                .Select(c => CourseChatMessage(c, question, request)));
            return new List<JObject> { response, chatList };
        }

        // a chat (1700040) or a variation (1700041) in a question's discussion, to everyone in it
        private static List<JObject> OnSendCourseChat(Connection connection, JObject request)
        {
            long playerId = (long)request["playerId"];
            long qID = (long)request["qID"];
            JObject question = CourseQuestions().FirstOrDefault(q => (long)q["qID"] == qID);
            HashSet<long> players;
            if (question == null || !discussing.TryGetValue(qID, out players) || !players.Contains(playerId))
            {
                return new List<JObject>();
            }
            JArray chats = (JArray)Courses()["chats"];
            JObject reply = chats.Cast<JObject>().FirstOrDefault(c => (long)c["chatId"] == ((long?)request["replyChatId"] ?? 0));
            JObject chat = new JObject
            {
                ["chatId"] = chats.Cast<JObject>().Select(c => (long)c["chatId"]).DefaultIfEmpty(0).Max() + 1,
                ["sourceID"] = qID,
                ["ownerId"] = playerId,
                ["chatType"] = request["variation"] != null ? 1 : 2,
                ["chatMessage"] = request["chatMessage"] ?? "",
                ["variation"] = request["variation"],
                ["replyChatId"] = reply != null ? reply["chatId"] : 0,
                ["replyPlayerName"] = reply != null ? FindPlayerById((long)reply["ownerId"])["name"] : "",
                ["replyText"] = reply != null ? reply["chatMessage"] : "",
            };
            chats.Add(chat);
            foreach (long other in players.Where(p => p != playerId))
            {
                SendTo(other, CourseChatMessage(chat, question, request));
            }
            return One(CourseChatMessage(chat, question, request));
        }

        // CourseChat (1700038)
        private static JObject CourseChatMessage(JObject chat, JObject question, JObject request)
        {
            JObject message = NewMessage(1700038, request);
            foreach (string field in new[] { "sourceID", "chatId", "chatType", "chatMessage", "replyPlayerName", "replyText", "replyChatId" })
            {
                message[field] = chat[field];
            }
            message["chatOwner"] = PlayerCourseMessage(question, (long)chat["ownerId"], request);
            message["variation"] = chat["variation"] is JObject variation ? Variation(variation, request) : null;
            return message;
        }

        #endregion

        #region Dashboards

        // each question of the file assigned to the batch, with what each student of the batch did
        private static List<JObject> OnFileDashboardRequest(Connection connection, JObject request)
        {
            long playerId = (long)request["playerId"];
            JObject group = Batch((long)request["batchID"]);
            List<long> students = BatchStudents(group);
            JObject response = NewMessage(1700053, request);
            response["batchID"] = request["batchID"];
            response["questionList"] = new JArray(CourseQuestions().Where(q => (long)q["fileID"] == (long)request["fileID"] && group != null
                && ((JArray)q["sharedGroups"]).Any(g => (long)g == (long)group["groupId"])).OrderBy(q => (int)q["indexValue"]).Select(q =>
                {
                    JObject question = NewMessage(1700049, request);
                    question["question"] = CourseQuestionMessage(q, playerId, request);
                    question["participants"] = new JArray(students.Select(p => PlayerCourseMessage(q, p, request)));
                    question["submittedAnswers"] = new JArray();
                    return question;
                }));
            return One(response);
        }

        // each node in the folder with the questions it has assigned to the batch, and each student's solved count and score
        private static List<JObject> OnFolderDashboardRequest(Connection connection, JObject request)
        {
            long playerId = (long)request["playerId"];
            string folderPath = (string)request["folderPath"] ?? "";
            JObject group = Batch((long)request["batchID"]);
            List<long> students = BatchStudents(group);
            JObject response = NewMessage(1700055, request);
            response["batchID"] = request["batchID"];
            response["fileList"] = new JArray(CourseNodes().Where(n => (long)n["ownerId"] == playerId && ParentPath((string)n["path"]) == folderPath && group != null).Select(n =>
            {
                List<JObject> assigned = NodeQuestions(n).Where(q => ((JArray)q["sharedGroups"]).Any(g => (long)g == (long)group["groupId"])).ToList();
                JObject node = NewMessage(1700051, request);
                node["fileID"] = n["fileID"];
                node["path"] = n["path"];
                node["questionsAssigned"] = assigned.Count;
                node["studentsList"] = new JArray(students.Select(p =>
                {
                    List<JObject> solutions = assigned.Select(q => Solution((long)q["qID"], p)).Where(x => x != null).ToList();
                    JObject student = PlayerMessage(p, 1700050, request);
                    student["questionsSolved"] = solutions.Count(x => (int)x["status"] == 2);
                    student["myScore"] = solutions.Sum(x => (int)x["myScore"]);
                    student["status"] = solutions.Count == 0 ? 0 : solutions.Max(x => (int)x["status"]);
                    student["timeTaken"] = solutions.Where(x => (int)x["status"] == 2).Sum(x => (long)x["submitTime"] - (long)x["pickTime"]);
                    return student;
                }));
                return node;
            }));
            return One(response);
        }

        private static JObject Batch(long groupId)
        {
            return ((JArray)data["chatGroups"]).Cast<JObject>().FirstOrDefault(g => (long)g["groupId"] == groupId);
        }

        private static List<long> BatchStudents(JObject group)
        {
            return group == null ? new List<long>() : ((JArray)group["members"]).Select(m => (long)m).Where(m => !IsCoach(m)).ToList();
        }

        #endregion

        #region Course data

        private static JObject Courses()
        {
            JObject courses = (JObject)data["courses"];
            foreach (string list in new[] { "nodes", "questions", "solutions", "chats" })
            {
                if (courses[list] == null)
                {
                    courses[list] = new JArray();
                }
            }
            return courses;
        }

        private static IEnumerable<JObject> CourseNodes()
        {
            return ((JArray)Courses()["nodes"]).Cast<JObject>();
        }

        private static IEnumerable<JObject> CourseQuestions()
        {
            return ((JArray)Courses()["questions"]).Cast<JObject>();
        }

        private static JObject FindNode(long ownerId, string path)
        {
            return CourseNodes().FirstOrDefault(n => (long)n["ownerId"] == ownerId && (string)n["path"] == path);
        }

        // the questions of a file, or of every file under a folder
        private static IEnumerable<JObject> NodeQuestions(JObject node)
        {
            List<long> files = CourseNodes().Where(n => (long?)n["ownerId"] == (long?)node["ownerId"] && (int)n["fileType"] == 1
                && ((string)n["path"]).StartsWith((string)node["path"])).Select(n => (long)n["fileID"]).ToList();
            return CourseQuestions().Where(q => files.Contains((long)q["fileID"])).OrderBy(q => (int)q["indexValue"]);
        }

        private static JObject Solution(long qID, long playerId)
        {
            return ((JArray)Courses()["solutions"]).Cast<JObject>().FirstOrDefault(s => (long)s["qID"] == qID && (long)s["playerId"] == playerId);
        }

        private static bool IsCoach(long playerId)
        {
            JObject player = FindPlayerById(playerId);
            return player != null && (int)player["userType"] > 1;
        }

        // a player's batches: the chat groups with more than one member
        private static IEnumerable<JObject> PlayerBatches(long playerId)
        {
            return ((JArray)data["chatGroups"]).Cast<JObject>()
                .Where(g => !((bool?)g["isSingleUser"] ?? false) && ((JArray)g["members"]).Any(m => (long)m == playerId));
        }

        private static bool AssignedTo(JObject question, long playerId)
        {
            return PlayerBatches(playerId).Any(g => ((JArray)question["sharedGroups"]).Any(s => (long)s == (long)g["groupId"]));
        }

        private static string ParentPath(string path)
        {
            return path.Length > 0 ? path.Substring(0, path.Length - 1) : "";
        }

        #endregion
    }
}
