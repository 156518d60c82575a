/*
 * Runs the task selection screen for the current unit. On entering it loads progress, from local
 * storage when offline or through a GET call online. ReadyToShowTasks then preloads content,
 * updates the panel with the unit's saved progress, plays any dialogue the unit's state calls for
 * and shows the panel. A first visit to an unlocked regular unit marks it incomplete and saves
 * that change, and online the POST reply runs ReadyToShowTasks again. nextActionAfterResponse
 * decides whether a progress reply leads to showing tasks.
 */
using Newtonsoft.Json;
using System.Linq;
using Template.Helpers;
using UnityEngine;
using Zenject;

namespace Template.Bullying
{
	public class SceneStateTaskSelection : SceneStateAny
	{
		/// <summary>
		/// True only when offline mode and saveDummyDataOnEditor are both set; then progress
		/// changes are also written to local storage.
		/// </summary>
		private bool useLocalSaves;
		private ContentManager contentManager;
		private DialogueManager dialogueManager;
		private MentorManager mentorManager;
		private LevelManager levelManager;
		private LevelSelectionPanel levelSelectionPanel;
		private TaskSelectionPanel taskSelectionPanel;
		private FinalResultPanel finalResultPanel;
		private DialogueUI dialogueUI;
		private Settings settings;
		private string nextActionAfterResponse = "none";

		[System.Serializable]
		public class Settings : BaseSettings
		{
			public string musicClipName;

			[Header("Button event keys")]
			public string backButtonEvent;
		}

		[Inject]
		public SceneStateTaskSelection(ContentManager contentManager, DialogueManager dialogueManager, MentorManager mentorManager, LevelManager levelManager, LevelSelectionPanel levelSelectionPanel, TaskSelectionPanel taskSelectionPanel, FinalResultPanel finalResultPanel, DialogueUI dialogueUI, Settings settings)
		{
			this.contentManager = contentManager;
			this.dialogueManager = dialogueManager;
			this.mentorManager = mentorManager;
			this.levelManager = levelManager;
			this.levelSelectionPanel = levelSelectionPanel;
			this.taskSelectionPanel = taskSelectionPanel;
			this.finalResultPanel = finalResultPanel;
			this.dialogueUI = dialogueUI;
			this.settings = settings;
			SetStateType(SceneStateType.taskSelection);
		}

		public override void OnStateEnter()
		{
			stateManager.SwitchState(GameState.menu);
			useLocalSaves = commManager.settings.offlineMode && commManager.settings.saveDummyDataOnEditor;
			CheckMusic(settings.musicClipName);
			if (commManager.settings.offlineMode)
			{
				userDataManager.LoadActiveUserData();
				ReadyToShowTasks();
			}
			else
			{
				LoadProgressData();
			}
		}

		private void GetProgressDataAttempt()
		{
			currentCallDescription = "GET_ProgressData";
			commManager.GetCall("GET_ProgressData", this, userDataManager.ReturnAccessToken());
		}

		private void PostProgressDataAttempt()
		{
			RootProgressData rootProgressData = new RootProgressData(userDataManager.activeUserData.userSavedData.progressData);
			currentCallDescription = "POST_ProgressData";
			commManager.PostCall<RootProgressData>("POST_ProgressData", rootProgressData, this, userDataManager.ReturnAccessToken());
		}

		public override void WebCallResult(WebCallResult webCallResult)
		{
			string debugTxt;
			if (WebCallHasBadResponse(webCallResult, out serverResponseError, out debugTxt))
			{
				return;
			}

			switch (currentCallDescription)
			{
				// GET and POST replies both carry progress data and share one handler.
				case "GET_ProgressData":
				case "POST_ProgressData":
					RootProgressData rootProgressData = new RootProgressData();
					CallResult<RootProgressData>(rootProgressData,
						(rootProgressData, serverResponseError) =>
						{
							GetProgressDataResult(rootProgressData.progressData, serverResponseError);
						}, webCallResult, out debugTxt);
					break;

				default:
					Debug.LogWarning("Unknown callback Description: " + currentCallDescription);
					break;
			}
		}

		public void GetProgressDataResult(ProgressData progressData, ServerResponseError serverResponseError)
		{
			// A null reply or one with no units is ignored: nothing is stored, the connecting
			// panel stays and tasks are not shown.
			if (progressData != null && progressData.units.Any())
			{
				userDataManager.activeUserData.userSavedData.progressData = progressData;

				if (settings.debugOn)
				{
					Debug.Log("Next Action after Response: " + nextActionAfterResponse);
				}
				// Both flags lead to showing tasks. After the intro save, the second pass through
				// CheckDialogue finds the unit already incomplete, so its dialogue does not play
				// again.
				if (nextActionAfterResponse == "SaveRoomDialogueCompleted" || nextActionAfterResponse == "LoadProgressData")
				{
					ReadyToShowTasks();
				}
			}
		}

		private void LoadProgressData()
		{
			nextActionAfterResponse = "LoadProgressData";
			ConnectionAttempt(GetProgressDataAttempt);
		}

		private void LoadContentData(Unit unit)
		{
			//IMPORTANT: Called for initialization only, to eliminate lag at the first time of using this Collection
			if (contentManager.GetTasks(unit.settings.categoryId, unit.settings.level) != null)
			{
				gameManager.ResetValues();
			}
			else
			{
				Debug.LogWarning("Error loading content categoryId: " + unit.settings.categoryId + ", level: " + unit.settings.level);
			}
		}

		private void CheckDialogue(Unit unit)
		{
			UnitProgress unitSavedData = userDataManager.activeUserData.userSavedData.progressData.ReturnNodeById(unit.settings.unitId);
			if (unitSavedData == null)
			{
				Debug.LogWarning("UnitSavedData for UnitId: " + unit.settings.unitId + " not found");
				return;
			}

			// Only the unlock and completed states trigger dialogue; a unit in any other state,
			// such as incomplete, shows the panel with none.
			if (unitSavedData.unitState == UnitStatus.unlock.ToString())
			{
				if (unit.settings.categoryId == levelManager.settings.specialCategoryId)
				{
					// The boss intro runs only while the lesson for the special unit's first task
					// id is unlocked or incomplete, and it then starts that task through
					// PlayFinalTask.
					LessonProgress lessonSavedData = unitSavedData.ReturnLessonById(unit.settings.taskIds[0]);

					if (lessonSavedData.gameState == UnitStatus.unlock.ToString() || lessonSavedData.gameState == UnitStatus.incomplete.ToString())
					{
						dialogueUI.CreateDialogue("final-intro-boss", new NextAction(PlayFinalTask, true));
					}
				}
				else
				{
					dialogueUI.CreateDialogueSet(dialogueManager.ReturnUnitIntroDialogueSet(unit.settings.unitId.ToString(), mentorManager.ReturnCurrentMentorSet().name));
					// The unit is marked incomplete before saving, so its intro set plays only
					// once.
					unitSavedData.unitState = UnitStatus.incomplete.ToString();
					if (commManager.settings.offlineMode)
					{
						if (useLocalSaves)
						{
							userDataManager.SaveActiveUserDataLocally();
						}
					}
					else
					{
						nextActionAfterResponse = "SaveRoomDialogueCompleted";
						callAttempts = 0;
						ConnectionAttempt(PostProgressDataAttempt);
					}
				}
			}
			else if (unitSavedData.unitState == UnitStatus.completed.ToString())
			{
				if (unit.settings.categoryId == levelManager.settings.specialCategoryId)
				{
					finalResultPanel.UpdateResults(userDataManager.activeUserData.userSavedData);
					// The dialogue name ends with what CheckIfPass returns after the results panel
					// is updated from the saved data, so the update must come first.
					dialogueUI.CreateDialogue("final-boss-feedback-" + finalResultPanel.CheckIfPass(), new NextAction(BackButtonClicked));
				}
				else
				{
					// The unit's bonusType is used as the badge name, so a "bronze" bonus adds the
					// low-score warning.
					dialogueUI.CreateDialogueSet(dialogueManager.ReturnUnitCompletedDialogueSet(unit.settings.unitId.ToString(), unitSavedData.bonusType, mentorManager.ReturnCurrentMentorSet().name), new NextAction(BackButtonClicked));
				}
			}
		}

		private void ReadyToShowTasks()
		{
			ShowConnectingPanel(false);
			LoadContentData(taskSelectionPanel.currentUnit);
			// Needs taskSelectionPanel.currentUnit to be set before this state is entered, with
			// its unit id present in the progress data.
			taskSelectionPanel.UpdateCurrentUnit(taskSelectionPanel.currentUnit, userDataManager.activeUserData.userSavedData.progressData.ReturnNodeById(taskSelectionPanel.currentUnit.settings.unitId));
			CheckDialogue(taskSelectionPanel.currentUnit);
			taskSelectionPanel.Show(true);
		}

		/// <summary>
		/// The argument is not used; both panels are hidden before the switch to the play state.
		/// </summary>
		private void PlaySelectedTask(bool next = false)
		{
			taskSelectionPanel.Show(false);
			levelSelectionPanel.Show(false);
			ChangeSceneState(SceneStateType.play);
		}

		private void PlayFinalTask(bool next)
        {
			taskSelectionPanel.PlayTask(taskSelectionPanel.currentUnit.settings.taskIds[0]);
		}

		private void BackButtonClicked()
		{
			ChangeSceneState(SceneStateType.levelSelection);
		}

		public override void OnStateExit(SceneStateType newState)
		{
			taskSelectionPanel?.Show(false);
			base.OnStateExit(newState);
		}

		public override void PlayerEvent(string description, params object[] values)
		{
			base.PlayerEvent(description, values);
			if (settings.debugOn)
			{
				DebugEvent("PlayerEvent:", description, values);
			}

			// "PlaySelectedTask" is a fixed string, unlike the back key, which is read from
			// settings.
			if (description.Equals("PlaySelectedTask"))
			{
				PlaySelectedTask();
			}
			else if (description == settings.backButtonEvent)
			{
				BackButtonClicked();
			}
			else if (description == retryCallButtonEvent)
			{
				RetryCallButtonClicked();
			}
			else if (description == logoutCallButtonEvent)
			{
				LogoutCallButtonClicked();
			}
			else
			{
				Debug.LogWarning("Missing PlayerEvent: " + description);
			}
		}
	}
}
