/*
 * Mirrors a VideoPlayer's position on a bar by moving RectTransform anchors, and seeks when the
 * bar is pressed or dragged. The pointer's horizontal position inside fillParent maps to a frame,
 * and all of this happens only while a video is playing or paused.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Video;

namespace Template.Helpers
{
	public class VideoProgressBar : MonoBehaviour,IPointerDownHandler,IDragHandler
	{
		[Header("Setup")]
		[SerializeField] private VideoPlayer videoPlayer;
		[SerializeField] private RectTransform fillParent;
		[SerializeField] private RectTransform fillRect;
		[SerializeField] private RectTransform handleRect;

		void Update ()
		{
			// The children are switched on only while a video is playing or paused; nothing in
			// Update switches them off.
			if (HasActiveVideo())
			{
				UpdateProgressBar();
				Show(HasActiveVideo());
			}
		}

		public void Show(bool enable)
		{
			for (var i = 0; i < transform.childCount; i++)
			{
				transform.GetChild(i).gameObject.SetActive(enable);
			}
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			if (HasActiveVideo())
			{
				Skip(eventData, fillParent);
			}
		}

		public void OnDrag(PointerEventData eventData)
		{
			if (HasActiveVideo())
			{
				Skip(eventData, fillParent);
			}
		}

		/// <summary>
		/// InverseLerp clamps progress to the range 0 to 1. For example, with xMin -100 and xMax
		/// 100, a click at x 50 gives 0.75, and 400 frames give frame 300. A point that can't be
		/// mapped is ignored.
		/// </summary>
		public void Skip(PointerEventData eventData, RectTransform progressBar)
		{
			Vector2 localClick;
			if (RectTransformUtility.ScreenPointToLocalPointInRectangle(progressBar, eventData.position, Camera.main,
			    out localClick))
			{
				var progress = Mathf.InverseLerp(progressBar.rect.xMin, progressBar.rect.xMax, localClick.x);
				videoPlayer.frame = (long)(videoPlayer.frameCount * progress);
			}
		}

		public float ProgressBarFill()
		{
			// For example, frame 150 of 600 gives 0.25. A frameCount of zero returns 0 instead of
			// dividing by zero.
			return videoPlayer.frameCount > 0 ? (float)videoPlayer.frame/ videoPlayer.frameCount : 0;
		}
		
		/// <summary>
		/// The handle becomes a zero-width strip spanning the full height at the fill position, and
		/// the fill's right edge follows it. For example, 0.25 gives handle anchors
		/// (0.25,0)-(0.25,1).
		/// </summary>
		private void UpdateProgressBar()
		{
			var anchorMinLocation = new Vector2(ProgressBarFill(), 0);
			var anchorMaxLocation = new Vector2(ProgressBarFill(), 1);
			
			handleRect.anchorMin = anchorMinLocation;
			fillRect.anchorMax = handleRect.anchorMax = anchorMaxLocation;
		}

		private bool HasActiveVideo()
		{
			return videoPlayer.isPlaying||videoPlayer.isPaused;
		}
	}
}
