/*
 * Handles the reply to appending a course question, which closes the course list popup if it is
 * open and then reports the outcome in an information popup on layer 2. On success it also clears
 * and hides the PGN list popup when that popup has been created. Notation view creation is left
 * empty.
 */
using UnityEngine;

public class BasePuzzleViewHandler : BaseGameViewHandler {
    public override void CreateNotationsView() {}

    public override void OnAppendCourseQuestionResponse(Messages.AppendCourseQuestionResponse response) {
		base.OnAppendCourseQuestionResponse(response);
        if (PrefabHandler.Instance.IsOpen<CourseListPopup>()) {
            CourseListPopup uploader = PrefabHandler.Instance.getSingleTonPrefabs<CourseListPopup>();
			uploader.hidePopup();
		}
		
		// The popup is fetched before the branch, so both outcomes only set its text and share the
		// single showPopup call at the end.
		InformationPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
		if (response.success) {
			popup.SetMessage("Success", "Data Saved Successfully.", "Okay");
            if (PrefabHandler.Instance.HasInstantiatedPrefab<PGNListPopup>()) {
                PGNListPopup pgnListPopup = PrefabHandler.Instance.getSingleTonPrefabs<PGNListPopup>();
                pgnListPopup.ClearData();
				pgnListPopup.hidePopup();
			}
		} else {
			popup.SetMessage("Failure", "Data is not saved due to some technical issue. Please try after sometime. If the error still persists, write us to support@company.example", "Okay");
		}
		popup.showPopup();
	}
}
