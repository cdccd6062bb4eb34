namespace ECSenSima
{
    /// <summary>The kind of a skill's move or jump (no value is named in the code; Lua uses the numbers).</summary>
    public enum e_SkillMoveJumpInfo_Type
    {
    }

    /// <summary>
    /// A skill's move or jump: the perform it belongs to, its start and end time, the share of the
    /// time spent rising and the height it rises.
    /// </summary>
    public class ECSkillMoveJumpInfo
    {
        public e_SkillMoveJumpInfo_Type Type;
        public int PerformIdx;
        public float BeginTime;
        public float EndTime;
        public float UpTimeRatio;
        public float UpDisplace;
    }
}
