/*
 * Holds ten int counters for achievements, each read from the page's Data in GrabData and written
 * back under the same two-letter key in PutData. Game code can change them only through the
 * increment and update methods, because the property setters are private. Each of those methods
 * changes one counter and then calls Unsync. The keys in GrabData and PutData must stay paired one
 * for one. A key changed in only one of them would stop that counter from round-tripping.
 */
namespace PlayerProfilePages
{
    /// <summary>
    /// Counters behind the game-centre achievements: tiles matched per colour, babies rescued,
    /// abilities used, belly taps and the lifetime score.
    /// </summary>
    public class PageAchievements : HomePlayerProfilePage
    {
        public int PurpleBoovsMatched { get; private set; }
        public int GreenBoovsMatched { get; private set; }
        public int YellowBoovsMatched { get; private set; }
        public int BlueBoovsMatched { get; private set; }
        public int OrangeBoovsMatched { get; private set; }
        public int PinkBoovsMatched { get; private set; }
        public int BabiesRescued { get; private set; }
        public int UseACharacterAbilityCounter { get; private set; }
        public int TapCharacterBelly { get; private set; }
        public int CumulatedTotalScore { get; private set; }

        protected override void GrabData()
        {
            // Every key here has a twin in PutData, and every counter passes 0 as the default
            // argument to GrabInt.
            PurpleBoovsMatched = Data.GrabInt("pu", 0);
            GreenBoovsMatched = Data.GrabInt("gr", 0);
            YellowBoovsMatched = Data.GrabInt("ye", 0);
            BlueBoovsMatched = Data.GrabInt("bl", 0);
            OrangeBoovsMatched = Data.GrabInt("or", 0);
            PinkBoovsMatched = Data.GrabInt("pi", 0);
            BabiesRescued = Data.GrabInt("br", 0);
            UseACharacterAbilityCounter = Data.GrabInt("ca", 0);
            TapCharacterBelly = Data.GrabInt("tb", 0);
            CumulatedTotalScore = Data.GrabInt("ts", 0);
        }

        protected override void PutData()
        {
            Data.Put("pu", PurpleBoovsMatched);
            Data.Put("gr", GreenBoovsMatched);
            Data.Put("ye", YellowBoovsMatched);
            Data.Put("bl", BlueBoovsMatched);
            Data.Put("or", OrangeBoovsMatched);
            Data.Put("pi", PinkBoovsMatched);
            Data.Put("br", BabiesRescued);
            Data.Put("ca", UseACharacterAbilityCounter);
            Data.Put("tb", TapCharacterBelly);
            Data.Put("ts", CumulatedTotalScore);
        }

        /// <summary>
        /// Counts a matched tile; colours without an achievement are not counted.
        /// </summary>
        public void IncrementMatchForColor(Boov.Colors color)
        {
            // A colour with no case here returns early, so it changes no counter and skips Unsync.
            // For example, a colour outside these six leaves the page exactly as it was.
            switch (color)
            {
                case Boov.Colors.Purple: PurpleBoovsMatched++; break;
                case Boov.Colors.Green: GreenBoovsMatched++; break;
                case Boov.Colors.Yellow: YellowBoovsMatched++; break;
                case Boov.Colors.Blue: BlueBoovsMatched++; break;
                case Boov.Colors.Orange: OrangeBoovsMatched++; break;
                case Boov.Colors.Pink: PinkBoovsMatched++; break;
                default: return;
            }
            Unsync();
        }

        public void IncrementBabiesRescued()
        {
            BabiesRescued++;
            Unsync();
        }

        public void IncrementUseACharacterAbilityCounter()
        {
            UseACharacterAbilityCounter++;
            Unsync();
        }

        public void IncrementTapOnCharacterBelly()
        {
            TapCharacterBelly++;
            Unsync();
        }

        public void UpdateCumulatedScore(int score)
        {
            // The score is added as given, with no check or cap. For example, passing -50 lowers
            // the total by 50.
            CumulatedTotalScore += score;
            Unsync();
        }
    }
}
