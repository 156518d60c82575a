namespace Template.Bullying
{
    /// <summary>
    /// An answer toggle of the decision tree screen; it carries the answer it shows, whose target
    /// question the screen follows.
    /// </summary>
    public class DecisionTreeToggle : AnswerToggle
    {
        public DecisionTreeAnswer decisionTreeAnswer;

        public void InitData(DecisionTreeAnswer decisionTreeAnswer)
        {
            this.decisionTreeAnswer = decisionTreeAnswer;
        }
    }
}
