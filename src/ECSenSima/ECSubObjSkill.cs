using System.Collections.Generic;

namespace ECSenSima
{
    /// <summary>A sub-object's skill: its id and the performs it plays, in order.</summary>
    public class ECSubObjSkill
    {
        public int ID;
        public List<ECPerform> PerformList = new List<ECPerform>();
    }

    /// <summary>One perform of a skill (Lua only holds it and hands it back).</summary>
    public class ECPerform
    {
    }
}
