namespace CustomClasses.UI
{
    /// <summary>
    /// Score weights for the battle score screen; the field defaults are replaced in the
    /// constructor.
    /// </summary>
    internal class BattleScoreScreenScoreData
    {
        public readonly float scorePerKill = 5.0F;
        public readonly float scorePerAssist = 2.5F;
        public readonly float scorePerTower = 2.5F;
        public readonly float scorePerBaseSegment = 10.0F;
        public readonly float scorePerScout = 2.0F;

        /// <summary>
        /// The "per 1000" weights apply per 1000 units, so 2500 damage at 10.0 gives 25 points.
        /// </summary>
        public readonly float scorePer1000Heal = 10.0F;
        public readonly float scorePer1000Damage = 10.0F;
        public readonly float scorePer1000Defense = 1.0F;
        public readonly float scorePer1000Protection = 1.0F;
        public readonly float scorePer1000Protonium = 15.0F;

        /// <summary>
        /// Initializes a new instance of the <see cref="BattleScoreScreenScoreData"/> class.
        /// </summary>
        /// <param name="scorePerKill">Score per kill.</param>
        /// <param name="scorePerAssist">Score per assist.</param>
        /// <param name="scorePerTower">Score per tower destroyed.</param>
        /// <param name="scorePerBaseSegment">Score per base segment destroyed.</param>
        /// <param name="scorePerScout">Score per scout destroyed.</param>
        /// <param name="scorePer1000Heal">Score per 1000 healing given..</param>
        /// <param name="scorePer1000Damage">Score per 1000 damage dealt.</param>
        /// <param name="scorePer1000Defense">Score per 1000 damage defended.</param>
        /// <param name="scorePer1000Protection">Score per 1000 damage dealt to enemy towers.</param>
        /// <param name="scorePer1000Protonium">Score per 1000 protonium collected.</param>
        public BattleScoreScreenScoreData(float scorePerKill,
                                          float scorePerAssist,
                                          float scorePerTower,
                                          float scorePerBaseSegment,
                                          float scorePerScout,
                                          float scorePer1000Heal,
                                          float scorePer1000Damage,
                                          float scorePer1000Defense,
                                          float scorePer1000Protection,
                                          float scorePer1000Protonium)
        {
            this.scorePerKill = scorePerKill;
            this.scorePerAssist = scorePerAssist;
            this.scorePerTower = scorePerTower;
            this.scorePerBaseSegment = scorePerBaseSegment;
            this.scorePerScout = scorePerScout;

            this.scorePer1000Heal = scorePer1000Heal;
            this.scorePer1000Damage = scorePer1000Damage;
            this.scorePer1000Defense = scorePer1000Defense;
            this.scorePer1000Protection = scorePer1000Protection;
            this.scorePer1000Protonium = scorePer1000Protonium;
        }
    }
}
