/*
 * Collects the user-facing text for dialogs, headers, placeholders and result lines as string
 * constants, grouped by feature: registration and login, profile fields, draw and resign,
 * vacation, groups, puzzles, wars, empty lists and photo checks. Texts that need runtime values
 * carry the markers <0> and <1>, which REPLACE_0 and REPLACE_1 spell out. Two password messages
 * are static readonly fields built when the type initializes, and one of them embeds an integer,
 * which a const string cannot do. The rest are compile-time constants, copied into every place
 * that uses them.
 */
using System;

public class UserMessageConstants
{
	/// <summary>
	/// Concatenating an int is not a constant expression, so this has to be static readonly. With
	/// MINIMUM_PASSWORD_LENGTH at 6 it reads "Password must contain at least 6 characters".
	/// </summary>
	public readonly static string MINIMUM_PASSWORD_LENGTH_ERROR = "Password must contain at least " + ValueConstants.MINIMUM_PASSWORD_LENGTH + " characters";
	/// <summary>
	/// The two embedded newlines make this three display lines, and the last line is the
	/// PASSWORD_SPECIAL_CHARACTERS list exactly as written there.
	/// </summary>
	public readonly static string PASSWORD_RULES = "Password must only contain either Alphanumeric" +
		"\nand/or any of these Special Characters\n" + ValueConstants.PASSWORD_SPECIAL_CHARACTERS;

	/// <summary>
	/// These must stay equal to the literal &lt;0&gt; and &lt;1&gt; typed into the messages below.
	/// Otherwise replacing by these constants would miss those messages.
	/// </summary>
	public const string REPLACE_0 = "<0>";
	public const string REPLACE_1 = "<1>";
	public const string REGISTRATION_ERROR = "Registration Error";
	public const string PASSWORD_MISMATCH = "Password Mismatch";
	public const string SOCIAL_REG_HEADER = "New Account";
	/// <summary>
	/// The literal &lt;0&gt; sits between quotes, so whatever replaces it appears quoted in the
	/// question.
	/// </summary>
	public const string SOCIAL_REG_MESSAGE = "Do you want to register a new account with '<0>'?";
	public const string LOGIN_ERROR = "Login Error";

	/// <summary>
	/// Account-lookup errors come in email and mobile pairs with matching wording, so a wording
	/// change to one usually belongs in its twin as well.
	/// </summary>
	public const string IMPROPER_PASSWORD = "Please enter a proper password.";
	public const string EMAIL_ALREADY_EXISTS = "Email Address already exists";
	public const string MOBILE_ALREADY_EXISTS = "Mobile Number already exists";
	public const string EMAIL_DOESNT_EXIST = "Email Address does not exist";
	public const string MOBILE_DOESNT_EXIST = "Mobile Number does not exist";
	public const string WRONG_PASSWORD = "Incorrect Password.";

	/// <summary>
	/// The first message asks for the current password again. The second has a space before the
	/// exclamation marks, and that space is part of the text.
	/// </summary>
	public const string ENTER_RIGHT_PASSWORD = "Please enter a valid Current Password.";
	public const string PASSWORD_CHANGE_SUCCESS = "Password changed successfully !!";

	/// <summary>
	/// Profile-form validation texts; each is a single sentence with no markers.
	/// </summary>
	public const string EMPTY_NAME = "Please enter user's name";
	public const string EMPTY_GENDER = "Please select the gender";
	public const string INVALID_DOB = "Please enter a valid Date of Birth";
	public const string INVALID_DATE = "Please enter a valid Date";
	public const string FUTURE_DATE = "You cannot select a future date";
	public const string EMPTY_DOB = "Date of Birth cannot be left empty";
	public const string INVALID_EMAIL = "Please enter a valid Email Address";
	public const string INVALID_MOBILE = "Please enter a valid Mobile Number";
	/// <summary>
	/// The \n splits this prompt over two display lines.
	/// </summary>
	public const string INVALID_EMAIL_MOBILE = "Please enter a valid\nEmail Address or Mobile Number";
	/// <summary>
	/// Shown when the same number appears in two fields; it takes no marker.
	/// </summary>
	public const string SAME_MOBILE_NUMBER = "Same mobile number in both the fields. Please provide different numbers.";

	public const string ENTER_YOUR_NAME = "Please enter your name";
	public const string ENTER_SUPPORT_SUBJECT = "Please enter a Subject for the Support.";
	public const string ENTER_SUPPORT_DESCRIPTION = "Please enter a Description for the Support.";

	/// <summary>
	/// Both markers get values. If &lt;0&gt; becomes A and &lt;1&gt; becomes B, it reads "User 'A'
	/// has been added successfully to 'B'."
	/// </summary>
	public const string USER_ADD_MESSAGE = "User '<0>' has been added successfully to '<1>'.";
	/// <summary>
	/// Built from REPLACE_0 rather than a literal. It is still const because both parts are
	/// constants, and its text is the same as writing '&lt;0&gt;' directly.
	/// </summary>
	public const string ADD_COACH_CONFIRM_MESSAGE = "Do you want to add '" + REPLACE_0 + "' as a Coach?";
	/// <summary>
	/// Uses the same two-marker pattern as USER_ADD_MESSAGE, with &lt;0&gt; as the user and
	/// &lt;1&gt; as the group.
	/// </summary>
	public const string USER_ALREADY_EXISTS = "User '<0>' is already a member of '<1>'";

	/// <summary>
	/// DRAW_REQUEST_MESSAGE, RESIGN_REQUEST_MESSAGE and ARE_YOU_SURE share the same text but are
	/// separate constants, so editing one leaves the others unchanged.
	/// </summary>
	public const string DRAW_HEADER = "Draw";
	public const string DRAW_REQUEST_MESSAGE = "Are you sure?";
	/// <summary>
	/// The \n puts the question on its own line under the offer.
	/// </summary>
	public const string DRAW_RESPONSE_MESSAGE = "Your opponent is offering a Draw.\nWould you like to accept it?";
	public const string DRAW_REJECT_MESSAGE = "Your opponent rejected the draw offer.";
	public const string DRAW_SUGGESTION_MESSAGE = "Let's offer Draw";

	public const string RESIGN_HEADER = "Resign";
	public const string RESIGN_REQUEST_MESSAGE = "Are you sure?";
	public const string RESIGN_SUGGESTION_MESSAGE = "Let's Resign";

	public const string VACATION_HEADER = "On Vacation";
	public const string VACATION_MESSAGE = "Select your vacation duration";
	public const string VACATION_1_NAME = "7 Days";
	/// <summary>
	/// ONE_DAY is 86400 seconds, so this is 7 × 86400 = 604800 seconds. VACATION_2_VALUE is 15 ×
	/// 86400 = 1296000. The L suffix keeps the product a long.
	/// </summary>
	public const long VACATION_1_VALUE = 7L * ValueConstants.ONE_DAY;
	public const string VACATION_2_NAME = "15 Days";
	public const long VACATION_2_VALUE = 15L * ValueConstants.ONE_DAY;

	public const string MY_TEAM_NAME = "My Team";
	public const string OPPONENTS_TEAM_NAME = "Opponents";
	public const string TEAM = "Team";

	public const string ERROR = "Error";
	public const string SUCCESS = "Success";
	public const string FAILURE = "Failure";
	public const string CONFIRM = "Confirm?";
	public const string ARE_YOU_SURE = "Are you sure?";

	/// <summary>
	/// &lt;0&gt; lands on its own quoted line after the \n.
	/// </summary>
	public const string FORGOT_PASSWORD_SUCCESS = "A temporary password has been sent to\n'<0>'";
	/// <summary>
	/// Here the marker is unquoted and opens the sentence.
	/// </summary>
	public const string FORGOT_PASSWORD_ERROR = "<0> doesn't exist!!";
	public const string CHECK_SPAM_FOLDER_MESSAGE = "Please check the 'Spam' folder if you do not see it in the mail box.";
	public const string EXIT_GROUP_MESSAGE = "Exit from '<0>'?";
	public const string REMOVE_USER_MESSAGE = "Remove '<0>' from '<1>'?";


	/// <summary>
	/// Both admin prompts quote a single marker, &lt;0&gt;.
	/// </summary>
	public const string MAKE_ADMIN_MESSAGE = "Make '<0>' as a group admin?";
	public const string DEMOTE_ADMIN_MESSAGE = "Demote '<0>' from the admin rights?";
	/// <summary>
	/// The \n separates the action from the confirmation question.
	/// </summary>
	public const string RESIGN_AND_GO_BACK_MESSAGE = "Resign and go to Lobby.\nAre you sure?";
	public const string TO_LOBBY_ERROR_MESSAGE = "You cannot leave the running game.";
	public const string TO_LOBBY_ERROR_BUTTON = "Suggest Resignation";

	public const string EXIT_HEADER = "Exit Game";
	public const string LOGOUT_HEADER = "Logout";

	/// <summary>
	/// The header and the message both use &lt;0&gt;, so each needs its own replacement.
	/// </summary>
	public const string VARIATION_DELETE_HEADER = "Delete '<0>'";
	public const string VARIATION_DELETE_MESSAGE = "Are you sure you want to delete the variation '<0>'?\nYou cannot retrieve it.";

	public const string UNSAVED_VARIATION_HEADER = "Unsaved Variation";
	/// <summary>
	/// Takes two values: &lt;0&gt; for the unsaved variation and &lt;1&gt; for the one about to be
	/// edited.
	/// </summary>
	public const string UNSAVED_VARIATION_MESSAGE = "Variation '<0>' is not saved.\nPlease save it before editing Variation '<1>'.";

	public const string PUZZLE_CREATE_ERROR = "Improper Puzzle";
	public const string PUZZLE_EMPTY_BOARD = "Please create a puzzle to continue.";
	/// <summary>
	/// If &lt;0&gt; is replaced by White, this reads "A Puzzle should contain", then "a White King"
	/// on the next line.
	/// </summary>
	public const string PUZZLE_NO_KING = "A Puzzle should contain\na <0> King";
	public const string PUZZLE_MORE_KINGS = "A Puzzle should contain\nonly One <0> King";
	/// <summary>
	/// The limit of 8 pawns is written into the text itself, not taken from a constant.
	/// </summary>
	public const string PUZZLE_MORE_PAWNS = "<0> has more than 8 pawns";
	public const string PUZZLE_MORE_ROOKS = "<0> has more Rooks than possible";
	public const string PUZZLE_MORE_KNIGHTS = "<0> has more Knights than possible";
	public const string PUZZLE_MORE_BISHOPS = "<0> has more Bishops than possible";
	public const string PUZZLE_MORE_QUEENS = "<0> has more Queens than possible";
	public const string PUZZLE_INSUFFICIENT_PIECES = "Insufficient pieces to end the game";
	public const string PUZZLE_NO_MOVE = "<0> cannot move any pawn";
	public const string PUZZLE_HAS_CHECK = "<0> King is already under attack";
	/// <summary>
	/// &lt;0&gt; fills the rank wording, so the replacement has to read naturally before "Rank".
	/// </summary>
	public const string PUZZLE_PAWN_IN_EDGE = "Pawns cannot be placed in <0> Rank";

	/// <summary>
	/// Both go-back warnings use two lines, with the question on the second line.
	/// </summary>
	public const string PUZZLE_GO_BACK_CONFIRM_MESSAGE = "You will lose all the variations.\nAre you sure you want to go back?";
	public const string PUZZLE_UNSAVED_WARNING_MESSAGE = "You will lose all the unsaved variations.\nAre you sure you want to go back?";
	public const string PUZZLE_SUBMIT_SUCCESS_MESSAGE = "Your solutions submitted successfully.\nCheck other answers and discuss over it.";
	public const string PUZZLE_START_DISCUSSION_CONFIRM = "Others' non submitted variations may be deleted.\nDo you want to Continue?";
	public const string PUZZLE_END_DISCUSSION_CONFIRM = "End Discussion?";
	public const string PUZZLE_DISCUSSION_END_HEADER = "End of Discussion";
	public const string PUZZLE_DISCUSSION_END_MESSAGE = "<0> has ended this discussion.\nThank you for your participation.";

	/// <summary>
	/// The text ends right after &lt;0&gt;, so the replacement must carry its own unit, for example
	/// "5 moves".
	/// </summary>
	public const string PUZZLE_INVALID_SOLUTION_MORE_MOVES = "A solution should not contain more than <0>";
	/// <summary>
	/// &lt;0&gt; is followed by 's, so it expects a side or player name.
	/// </summary>
	public const string PUZZLE_INVALID_SOLUTION_WRONG_END = "A solution should end with <0>'s move.";
	public const string PUZZLE_INVALID_SOLUTION_NO_MATE_END = "A solution should end with a Checkmate";
	public const string PUZZLE_INVALID_SOLUTION_MATE_END = "A solution should not end with a Checkmate";
	public const string PUZZLE_INVALID_SOLUTION_NO_WIN_END = "A solution should end with a WINNING position for <0>";
	public const string PUZZLE_INVALID_SOLUTION_NO_LOSE_END = "A solution should end with a LOSING position for <0>";

	public const string PUZZLE_EMPTY_SOLUTIONS_HEADER = "No Solutions";
	public const string PUZZLE_EMPTY_SOLUTIONS_MESSAGE = "Please provide solution for the puzzle";
	/// <summary>
	/// Begins with \n, so appended after another message it starts on a new line.
	/// </summary>
	public const string CORRECT_VARIATION_MESSAGE = "\nPlease either DELETE <0> or CORRECT it.";

	public const string PUZZLE_HINT_PLACE_HOLDER = "Give additional information about the puzzle...";

	public const string ONLINE_COACHING_PLACE_HOLDER = "Enter the Current Coaching Topic...";
	public const string COURSE_QUESTION_PLACE_HOLDER = "Enter Course Question...";
	/// <summary>
	/// Button labels with \n show as two lines.
	/// </summary>
	public const string MY_RANDOM_TEAM = "Random\nMy Team";
	public const string RANDOM_OPPONENT = "Random\nOpponent";
	public const string SELECT_OPPONENTS = "Select\nOpponents";
	public const string MAKE_GROUP_ADMIN = "Make Group Admin";
	public const string DEMOTE_FROM_ADMIN = "Demote from Admin";

	public const string COLOR_CHANGE_WITH_RATED_HEADER = "Rated Game";
	/// <summary>
	/// Wording for blocking color choice in a rated game; it has no markers.
	/// </summary>
	public const string COLOR_CHANGE_WITH_RATED_MESSAGE = "You cannot choose your own color with a Rated Game.";

	public const string UNRATED_HEADER = "Unrated Game";
	public const string RATING_CHANGE_VS_COMP_MESSAGE = "You cannot play a rated game against Computer.";

	public const string MY_GROUPS = "My Groups";

	/// <summary>
	/// Filter labels with no markers or line breaks.
	/// </summary>
	public const string GAME_SEASON = "Game Season";
	public const string GAME_TYPE = "Game Type";
	public const string MIN_RATING = "Minimum Rating";
	public const string MAX_RATING = "Maximum Rating";
	public const string NO_LIMIT = "No Limit";
	public const string DIFFICULTY_LEVEL = "Difficulty Level";
	public const string PUZZLE_RESULT = "Puzzle Result";
	public const string QUESTION_TYPE = "Question Type";

	/// <summary>
	/// The angle brackets here are part of the text, not a numbered marker, so replacing REPLACE_0
	/// or REPLACE_1 leaves it unchanged.
	/// </summary>
	public const string WAR_CHALLENGE_MESSAGE = "<Challenged a War>";
	public const string CHOOSE_MY_TEAM_HEADER = "Choose My Team";
	public const string CHOOSE_OPPONENT_HEADER = "Choose Opponents";
	public const string WAR_JOINED_SUCCESSFULLY_MESSAGE = "You will be notified when the war begins";
	public const string WAR_JOIN_FAILURE_MESSAGE = "Sorry!!\nYou failed to join the war.";
	/// <summary>
	/// The war header and message pairs are plain text with no markers.
	/// </summary>
	public const string WAR_STARTED_HEADER = "A War has begun";
	public const string WAR_STARTED_MESSAGE = "Check War Zone to Battle your War";
	public const string WAR_CREATED_HEADER = "War Created";
	public const string WAR_CREATED_MESSAGE = "You can check the status either in";
	public const string WAR_ZONE_BUTTON_TEXT = "War Zone";
	public const string CHATS_BUTTON_TEXT = "Chats";
	/// <summary>
	/// The failure texts for cancel and withdraw mirror the confirmation questions below them.
	/// </summary>
	public const string CANCEL_WAR_ERROR_MESSAGE = "Could not cancel the war";
	public const string WITHDRAW_WAR_ERROR_MESSAGE = "Could not withdraw from the war";
	public const string CANCEL_WAR_MESSAGE = "Do you want to cancel this war request?";
	public const string WITHDRAW_WAR_MESSAGE = "Do you want to withdraw from this war?";

	/// <summary>
	/// Result words for a finished game.
	/// </summary>
	public const string WON = "Won";
	public const string LOST = "Lost";
	public const string DRAW = "Draw";
	/// <summary>
	/// BY_TIMEOUT through BY_THREEFOLD_REPETITION each begin with a space, so WON + BY_TIMEOUT
	/// reads "Won by Time".
	/// </summary>
	public const string BY_TIMEOUT = " by Time";
	public const string BY_RESIGN = " by Resignation";
	public const string BY_CHECKMATE = " by Checkmate";
	public const string BY_AGREED = " by Agreement";
	public const string BY_STALEMATE = " by Stalemate";
	public const string BY_INSUFFICIENT_PIECES = " by Insufficient Pieces";
    public const string BY_THREEFOLD_REPETITION = " by Threefold Repetition";
    public const string BY_FIFTY_MOVE_RULE = "by 50 Move Rule";


    /// <summary>
    /// Empty-list messages state the empty state first, then put a suggestion on a second line via
    /// \n.
    /// </summary>
    public const string EMPTY_MY_PUZZLE_LIST_MESSAGE = "You did not pick or start any puzzle.\nTry posting a puzzle of your own.";
	public const string EMPTY_PUZZLE_REQUEST_MESSAGE = "No puzzle requests.\nTry posting a puzzle of your own.";
	public const string EMPTY_MY_WARS_LIST_MESSAGE = "No Running Wars.\nTry creating a war.";
	public const string EMPTY_COMPLETED_WARS_MESSAGE = "You did not complete any wars.\nTry creating a war.";
	public const string EMPTY_WAR_REQUEST_MESSAGE = "You do not have any war requests.\nTry creating a war.";
	public const string EMPTY_LIVE_WARS_MESSAGE = "No wars running in your group.\nTry creating a war.";
	public const string EMPTY_UPLOAD_WARS_MESSAGE = "You have not uploaded any wars.\nTry uploading from PGN.";
	/// <summary>
	/// The \n at the end of the first part plus the \n opening the second part leave a blank line
	/// before the suggestion.
	/// </summary>
	public const string EMPTY_COACH_COACHING_MESSAGE = "You have not created any Online Coaching Session.\n" +
		"\nTry creating a session.";
	public const string EMPTY_STUDENT_COACHING_MESSAGE = "You have not been part of any Online Coaching Session.";

	public const string EXPIRED_WAR_HEADER = "War Expired";
	/// <summary>
	/// The expired-war header and message go together as one dialog.
	/// </summary>
	public const string EXPIRED_WAR_MESSAGE = "Oops! The War has been expired.";
	public const string COMING_SOON = "Coming Soon !!";

	public const string PHOTO_CHANGED_INFO_HEADER = "Photo Validation";
	/// <summary>
	/// The 24-hour window is written into the text, not taken from a constant.
	/// </summary>
	public const string PHOTO_CHANGED_INFO_MESSAGE = "Your photo will be validated and will be visible to all within 24hrs.";
	/// <summary>
	/// This is still const because REPLACE_0 and ValueConstants.SUPPORT_EMAIL are both const
	/// strings. The address is therefore fixed in at compile time, and &lt;0&gt; stands where a
	/// length of time reads in the sentence.
	/// </summary>
	public const string PHOTO_CHANGE_COOLDOWN_MESSAGE = "You cannot change your photo for " + REPLACE_0 + 
												".\nContact your Coach or write us at " + ValueConstants.SUPPORT_EMAIL + " for more information.";
}
