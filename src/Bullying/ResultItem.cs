/*
 * Fills one row of a results list with the question, the given answer, feedback, a correct or
 * wrong icon and an optional question image. Rows come from the factory, and Init must supply the
 * ResultPanel before UpdateContent is called, because the icon sprite is read from that panel's
 * settings.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Zenject;
using Template.Helpers;

namespace Template.Bullying
{
    public class ResultItem : MonoBehaviour
    {
        public TextMeshProUGUI questionTxt;
        public TextMeshProUGUI answerTxt;
        public TextMeshProUGUI feedbackTxt;
        public Image resultImage;
        public Image questionImage;

        ResultPanel resultPanel;

        [Inject]
        public void Construct()
        {
        }

        public void Init(ResultPanel resultPanel)
        {
            this.resultPanel = resultPanel;
        }

        public void UpdateContent(string questionText, string answerText, string feedbackText, bool isCorrect, Sprite questionSprite = null)
        {
            // Each text object is hidden when its string is null or empty, and the string is still
            // written.
            questionTxt.gameObject.SetActive(!Tools.IsNullOrEmpty(questionText));
            questionTxt.UpdateText(questionText); 

            answerTxt.gameObject.SetActive(!Tools.IsNullOrEmpty(answerText));
            answerTxt.UpdateText(answerText);

            feedbackTxt.gameObject.SetActive(!Tools.IsNullOrEmpty(feedbackText));
            feedbackTxt.UpdateText(feedbackText);

            UpdateCorrect(isCorrect);

            UpdateQuestionImage(questionSprite);
        }

        public void UpdateQuestionImage(Sprite questionSprite)
        {
            // The question image is optional on the prefab. When it exists, a null sprite hides
            // it.
            if (questionImage != null)
            {
                questionImage.gameObject.SetActive(questionSprite != null);

                questionImage.sprite = questionSprite;
            }
        }

        public void UpdateCorrect(bool isCorrect)
        {
            // The correctness picks the sprite set key: true gives "correct" and false gives
            // "wrong". Both keys must exist in the panel's sprite settings.
            resultImage.UpdateSprite(resultPanel.settings.ReturnSpriteSet(isCorrect ?
                "correct" : "wrong").sprite);
        }

        public class Factory : PlaceholderFactory<ResultItem> { }
    }
}
