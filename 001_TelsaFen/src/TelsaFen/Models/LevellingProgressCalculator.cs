/*
 * Turns a collection or league rank into a progress bar value and a label, then shows them on a UI
 * Text and Slider. When a next rank exists, the factories measure progress toward it. At the top
 * rank they show the raw points with a full bar.
 */
using TelsaFen.MeldaVel.Protocol.Players;
using UnityEngine.UI;

namespace TelsaFen.Models
{
 
    internal sealed class LevellingProgressCalculator
    {
        private LevellingProgressCalculator()
        {
        }

        public static LevellingProgressCalculator ForCollection(CollectionRankEntity entity)
        {
            var calculator = new  LevellingProgressCalculator();
            // Progress is measured from the current rank's threshold, e.g. thresholds 100 and 200
            // with 150 points give 0.5 and "50/100".
            if (entity.Nxt != null)
            {
                calculator.CalculateValue(entity.Current.RequiredPoints, entity.CurrentPoints, entity.Nxt.RequiredPoints);
            }
            else
            {
                calculator.ProgressText = entity.CurrentPoints.ToString();
                calculator.PercentValue = 1f;
            }

            return calculator;
        }
        
        public static LevellingProgressCalculator ForLeague(EloRankEntity entity)
        {
            var calculator = new  LevellingProgressCalculator();
            if (entity.Nxt != null)
            {
                // League progress starts from 0, not from the current rank's threshold, e.g. 150
                // points toward 200 give 0.75 and "150/200".
                calculator.CalculateValue(0, entity.CurrentPoints, entity.Nxt.RequiredEloPoints);
            }
            else
            {
                calculator.SetMaxValue(entity.CurrentPoints);
            }

            return calculator;
        }

        public float PercentValue { get; private set;}

        public string ProgressText { get; private set; }
        
        public void Display(Text progressText, Slider progressValue)
        {
            progressText.text = this.ProgressText;
            // PercentValue is a fraction in which 1 means a full bar.
            progressValue.value = this.PercentValue;
        }

        private void CalculateValue(int start, int current, int next)
        {
            var localValue = current - start;
            var localMaxValue = next - start;
            this.PercentValue = (float) localValue / localMaxValue;
            this.ProgressText = string.Format("{0}/{1}", localValue, localMaxValue);
        }
        
        private void SetMaxValue(int maxvalue)
        {
            this.ProgressText = maxvalue.ToString();
            this.PercentValue = 1;
        }
        
    }
}
