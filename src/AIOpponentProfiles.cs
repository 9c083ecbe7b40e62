/*
 * Keeps one profile for a local guest player and one for each of six AI opponents, and moves them
 * between JSON, built-in defaults and server data. The string constructor either rebuilds the
 * defaults through CreateProfiles or adopts the deserialized profiles. It then derives each AI's
 * score stats from its win and loss counts. Lookups by OpponentNamesEnum go through switch
 * statements that map each value to its field. Server sync either overwrites every profile through
 * Replace or merges them through Combine against a last-sync snapshot, and SmallToString produces
 * a stats-only JSON copy.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;
using Newtonsoft.Json.Linq;

[Serializable]
public class AIOpponentProfiles : BaseProfileItem
{
    /// <summary>
    /// Guest player's entry. CreateProfiles gives it no AIName and no GeneralStats.XP, and both
    /// HasPlayerBeatenOpponent and the score-stat step in the string constructor leave it out.
    /// </summary>
    public OpponentProfile Local;
    public OpponentProfile ThePilot;
    public OpponentProfile TheCircuit;
    public OpponentProfile TheWizard;
    public OpponentProfile TheJester;
    public OpponentProfile ThePressure;
    public OpponentProfile TheBoss;

    /// <summary>
    /// Leaves all seven profiles null. Newtonsoft uses this constructor when deserializing, and
    /// SmallToString fills the fields itself through an object initializer.
    /// </summary>
    public AIOpponentProfiles()
    {

    }

    //Reads the Opponent stats from the passed JSON
    //If there are no profiles in there, it creates the defaults
    public AIOpponentProfiles(string json)
    {
        // A null or empty string means nothing was saved, so the defaults are built. The
        // score-stat step sits only in the else branch, so it does not run on this path.
        if (String.IsNullOrEmpty(json))
        {
            CreateProfiles();
        }
        else
        {
            // A constructor cannot replace its own object, so the JSON goes into a temporary
            // instance. Its profile references are then taken over field by field.
            AIOpponentProfiles temp = JsonConvert.DeserializeObject<AIOpponentProfiles>(json);

            // ThePilot's Username is the only test of whether the JSON held real profiles. If it
            // is empty, every entry is rebuilt from defaults and the other deserialized profiles
            // are dropped.
            if (String.IsNullOrEmpty(temp.ThePilot.Username))
            {
                CreateProfiles();
            }
            else
            {
                // References are adopted rather than copied, so this instance now owns the
                // deserialized profile objects.
                Local = temp.Local;
                ThePilot = temp.ThePilot;
                TheCircuit = temp.TheCircuit;
                TheWizard = temp.TheWizard;
                TheJester = temp.TheJester;
                ThePressure = temp.ThePressure;
                TheBoss = temp.TheBoss;
            }

            //Sets the opponent aggregate score stats from the general win and loss counts
            ThePilot.TotalScoreStats.PlayerWins = ThePilot.GeneralStats.Losses;
            // Runs after either branch, so it also covers defaults that were built because the
            // pilot name was empty. Scores are mirrored from the opponent's side: an opponent with
            // GeneralStats.Wins 3 and Losses 5 gets PlayerWins 5 and OpponentWins 3. Local is not
            // updated here.
            ThePilot.TotalScoreStats.OpponentWins = ThePilot.GeneralStats.Wins;
            TheCircuit.TotalScoreStats.PlayerWins = TheCircuit.GeneralStats.Losses;
            TheCircuit.TotalScoreStats.OpponentWins = TheCircuit.GeneralStats.Wins;
            TheWizard.TotalScoreStats.PlayerWins = TheWizard.GeneralStats.Losses;
            TheWizard.TotalScoreStats.OpponentWins = TheWizard.GeneralStats.Wins;
            TheJester.TotalScoreStats.PlayerWins = TheJester.GeneralStats.Losses;
            TheJester.TotalScoreStats.OpponentWins = TheJester.GeneralStats.Wins;
            ThePressure.TotalScoreStats.PlayerWins = ThePressure.GeneralStats.Losses;
            ThePressure.TotalScoreStats.OpponentWins = ThePressure.GeneralStats.Wins;
            TheBoss.TotalScoreStats.PlayerWins = TheBoss.GeneralStats.Losses;
            TheBoss.TotalScoreStats.OpponentWins = TheBoss.GeneralStats.Wins;
        }
    }

    //Generates the default opponent profiles. 
    void CreateProfiles()
    {
        // Every entry is a new OpponentProfile filled with a name, avatar images, XP rewards and a
        // DartJson string. Local alone gets no AIName and no GeneralStats.XP assignment.
        Local = new OpponentProfile();
        Local.Username = "Guest Player";
        Local.Avatar = "default";
        Local.SmallAvatar = "default";
        Local.WinXP = 0;
        Local.LoseXP = 0;
        // DartJson is stored as a literal escaped string and is not parsed here, so any edit must
        // keep the quoting valid.
        Local.DartJson = "{\"b\":{\"m\":\"bat\",\"t\":\"bat\",\"n\":\"1\",\"c\":[\"FFFFFF\",\"FF0000\",\"303030\"],\"cs\":0.25,\"tc\":true,\"s\":0.0,\"b\":0.0,\"p\":0},\"f\":{\"u\":\"56e6e207e0e8\",\"m\":\"fs\",\"t\":\"ort\",\"c\":[\"2D4794\",\"FFFFFF\",\"FF0000\"],\"cs\":0.0,\"tc\":true,\"s\":1.3,\"b\":0.0,\"p\":0},\"s\":{\"u\":\"6c767d67f2ae\",\"m\":\"smt\",\"t\":\"sb\",\"n\":\"0\",\"c\":[\"2D4794\"],\"cs\":0.0,\"tc\":true,\"s\":1.25,\"b\":0.0,\"p\":0},\"p\":{\"u\":\"8f4c034af4e0\",\"m\":\"pba\",\"t\":\"pbt\",\"n\":\"0.944\",\"c\":[\"FFFFFF\",\"FFFFFF\",\"FFFFFF\"],\"cs\":1.0,\"tc\":true,\"s\":0.0,\"b\":0.0,\"p\":0}}";

        ThePilot = new OpponentProfile();
        ThePilot.Username = "The Pilot";
        ThePilot.Avatar = "pilot";
        ThePilot.SmallAvatar = "pilot";
        ThePilot.AIName = OpponentNamesEnum.pilot;
        // ThePilot starts at 0 XP. The others take AwardsManager.Instance.XPForLevel at levels 14,
        // 20, 35, 136 and 150, so the AwardsManager singleton must exist whenever defaults are
        // built, including from the string constructor.
        ThePilot.GeneralStats.XP = 0;
        // Rewards rise along the roster from ThePilot to TheBoss: WinXP goes 1, 2, 4, 6, 8, 10 and
        // LoseXP goes 0, 0, 0, 2, 4, 6.
        ThePilot.WinXP = 1;
        ThePilot.LoseXP = 0;
        ThePilot.DartJson = "{\"b\":{\"u\":\"6ac5\",\"m\":\"bat\",\"t\":\"bat\",\"n\":\"batn\",\"c\":[\"FFFFFF\",\"2D4794\",\"303030\"],\"cs\":0.25,\"tc\":true,\"s\":0.0,\"b\":1.0,\"p\":0},\"f\":{\"u\":\"7a7e\",\"m\":\"fs\",\"t\":\"rvpt\",\"c\":[\"2D4794\",\"1A1A1A\",\"FFF700\"],\"cs\":0.0,\"tc\":true,\"s\":1.3,\"b\":0.0,\"p\":0},\"s\":{\"u\":\"9f2e\",\"m\":\"smt\",\"t\":\"sb\",\"c\":[\"FFF700\"],\"cs\":0.0,\"tc\":true,\"s\":1.25,\"b\":0.0,\"p\":0},\"p\":{\"u\":\"1a23\",\"m\":\"pba\",\"t\":\"pbt\",\"n\":\"pbtn\",\"c\":[\"FFFFFF\",\"FFFFFF\",\"FFFFFF\"],\"cs\":1.0,\"tc\":true,\"s\":0.0,\"b\":0.944,\"p\":0}}";

        TheCircuit = new OpponentProfile();
        TheCircuit.Username = "The Circuit";
        TheCircuit.Avatar = "circuit";
        TheCircuit.SmallAvatar = "circuit";
        TheCircuit.AIName = OpponentNamesEnum.circuit;
        TheCircuit.GeneralStats.XP = AwardsManager.Instance.XPForLevel(14);
        TheCircuit.WinXP = 2;
        TheCircuit.LoseXP = 0;
        TheCircuit.DartJson = "{\"b\":{\"u\":\"2916\",\"m\":\"bat\",\"t\":\"bat\",\"n\":\"batn\",\"c\":[\"303030\",\"FF0000\",\"FF0000\"],\"cs\":0.25,\"tc\":true,\"s\":0.0,\"b\":1.0,\"p\":900},\"f\":{\"u\":\"018c\",\"m\":\"fs\",\"t\":\"rvct\",\"c\":[\"2D4794\",\"0B1E54\",\"FF0000\"],\"cs\":0.0,\"tc\":true,\"s\":2.0,\"b\":0.0,\"p\":0},\"s\":{\"u\":\"4038\",\"m\":\"sfst\",\"t\":\"sfst\",\"c\":[\"1A1A1A\",\"2D4794\"],\"cs\":0.0,\"tc\":true,\"s\":2.0,\"b\":0.0,\"p\":1000},\"p\":{\"u\":\"1a23\",\"m\":\"pba\",\"t\":\"pbt\",\"n\":\"pbtn\",\"c\":[\"FFFFFF\",\"FFFFFF\",\"FFFFFF\"],\"cs\":1.0,\"tc\":true,\"s\":0.0,\"b\":0.944,\"p\":0}}";

        TheWizard = new OpponentProfile();
        TheWizard.Username = "The Wizard";
        TheWizard.Avatar = "wizard";
        TheWizard.SmallAvatar = "wizard";
        TheWizard.AIName = OpponentNamesEnum.wizard;
        TheWizard.WinXP = 4;
        TheWizard.LoseXP = 0;
        TheWizard.GeneralStats.XP = AwardsManager.Instance.XPForLevel(20);
        TheWizard.DartJson = "{\"b\":{\"u\":\"1a48\",\"m\":\"tst\",\"t\":\"tst\",\"n\":\"tstn\",\"c\":[\"FFFFFF\",\"FF00A2\"],\"cs\":0.304,\"tc\":true,\"s\":0.0,\"b\":1.0,\"p\":200},\"f\":{\"u\":\"905a\",\"m\":\"fs\",\"t\":\"rvwt\",\"c\":[\"2D4794\",\"159F1B\",\"FF00A2\"],\"cs\":0.0,\"tc\":true,\"s\":2.0,\"b\":0.0,\"p\":0},\"s\":{\"u\":\"2cfc\",\"m\":\"smt\",\"t\":\"sb\",\"c\":[\"FF00A2\"],\"cs\":0.0,\"tc\":true,\"s\":1.25,\"b\":0.0,\"p\":0},\"p\":{\"u\":\"f053\",\"m\":\"pba\",\"t\":\"pbt\",\"n\":\"pbtn\",\"c\":[\"FFFFFF\",\"FFFFFF\",\"8F00C3\"],\"cs\":1.0,\"tc\":true,\"s\":0.0,\"b\":0.944,\"p\":0}}";

        TheJester = new OpponentProfile();
        TheJester.Username = "The Jester";
        TheJester.Avatar = "jester";
        TheJester.SmallAvatar = "jester";
        TheJester.AIName = OpponentNamesEnum.jester;
        TheJester.GeneralStats.XP = AwardsManager.Instance.XPForLevel(35);
        TheJester.WinXP = 6;
        TheJester.LoseXP = 2;
        TheJester.DartJson = "{\"b\":{\"u\":\"1241\",\"m\":\"cet\",\"t\":\"cet\",\"n\":\"cetn\",\"c\":[\"585959\",\"FF0000\",\"303030\"],\"cs\":0.304,\"tc\":true,\"s\":0.0,\"b\":1.0,\"p\":50000},\"f\":{\"u\":\"300e\",\"m\":\"fs\",\"t\":\"rvjt\",\"c\":[\"FFFFFF\",\"FF0000\",\"FFF700\"],\"cs\":0.0,\"tc\":true,\"s\":2.0,\"b\":0.0,\"p\":0},\"s\":{\"u\":\"e0ad\",\"m\":\"sst\",\"t\":\"sb\",\"c\":[\"FF0000\"],\"cs\":0.0,\"tc\":true,\"s\":1.25,\"b\":0.0,\"p\":200},\"p\":{\"u\":\"6f4a\",\"m\":\"pan\",\"t\":\"pbt\",\"n\":\"pbtn\",\"c\":[\"FFF700\",\"FFFFFF\",\"FFF700\"],\"cs\":1.0,\"tc\":true,\"s\":0.0,\"b\":0.944,\"p\":300}}";

        ThePressure = new OpponentProfile();
        ThePressure.Username = "The Pressure";
        ThePressure.Avatar = "pressure";
        ThePressure.SmallAvatar = "pressure";
        ThePressure.AIName = OpponentNamesEnum.pressure;
        ThePressure.GeneralStats.XP = AwardsManager.Instance.XPForLevel(136);
        ThePressure.WinXP = 8;
        ThePressure.LoseXP = 4;
        ThePressure.DartJson = "{\"b\":{\"u\":\"dbc7\",\"m\":\"ast\",\"t\":\"ast\",\"n\":\"astn\",\"c\":[\"303030\",\"303030\",\"FF0000\"],\"cs\":0.53,\"tc\":true,\"s\":0.0,\"b\":1.0,\"p\":42000},\"f\":{\"u\":\"0519\",\"m\":\"fs\",\"t\":\"rvprt\",\"c\":[\"FF0000\",\"1A1A1A\",\"00CCDF\"],\"cs\":0.0,\"tc\":true,\"s\":2.0,\"b\":0.0,\"p\":0},\"s\":{\"u\":\"1eb4\",\"m\":\"slt\",\"t\":\"sb\",\"c\":[\"00CCDF\"],\"cs\":0.0,\"tc\":true,\"s\":1.2,\"b\":0.0,\"p\":7000},\"p\":{\"u\":\"5609\",\"m\":\"pne\",\"t\":\"pbt\",\"n\":\"pbtn\",\"c\":[\"FF0000\",\"F30505\",\"1C1C1C\"],\"cs\":1.0,\"tc\":true,\"s\":0.0,\"b\":0.944,\"p\":40000}}";

        TheBoss = new OpponentProfile();
        TheBoss.Username = "The Boss";
        TheBoss.Avatar = "boss";
        TheBoss.SmallAvatar = "boss";
        TheBoss.AIName = OpponentNamesEnum.boss;
        TheBoss.GeneralStats.XP = AwardsManager.Instance.XPForLevel(150);
        TheBoss.WinXP = 10;
        TheBoss.LoseXP = 6;
        TheBoss.DartJson = "{\"b\":{\"u\":\"3e86\",\"m\":\"bsfst\",\"t\":\"bsfst\",\"n\":\"bsfstn\",\"c\":[\"000000\",\"FF0000\",\"FF0000\"],\"cs\":0.371,\"tc\":true,\"s\":0.0,\"b\":1.0,\"p\":12500},\"f\":{\"u\":\"c1a5\",\"m\":\"fs\",\"t\":\"rvbt\",\"c\":[\"FF0000\",\"FFFFFF\",\"1A1A1A\"],\"cs\":0.0,\"tc\":true,\"s\":2.0,\"b\":0.0,\"p\":0},\"s\":{\"u\":\"f5e8\",\"m\":\"stit\",\"t\":\"stt\",\"c\":[\"FF0000\",\"FF0000\"],\"cs\":0.0,\"tc\":true,\"s\":1.2,\"b\":0.0,\"p\":30000},\"p\":{\"u\":\"aef0\",\"m\":\"pba\",\"t\":\"pbt\",\"n\":\"pbtn\",\"c\":[\"FF0000\",\"FF0000\",\"FF0000\"],\"cs\":1.0,\"tc\":true,\"s\":0.0,\"b\":0.944,\"p\":5000}}";
    }

    //Returns true if the player has beaten the specified opponent, false otherwise
    public bool HasPlayerBeatenOpponent(OpponentNamesEnum oppName)
    {
        // An opponent counts as beaten once its GeneralStats.Losses is above zero, so a single
        // recorded loss is enough. local has no case here and, like any unlisted value, falls
        // through to false.
        switch (oppName)
        {
            case OpponentNamesEnum.pilot:
                return ThePilot.GeneralStats.Losses > 0;
            case OpponentNamesEnum.circuit:
                return TheCircuit.GeneralStats.Losses > 0;
            case OpponentNamesEnum.wizard:
                return TheWizard.GeneralStats.Losses > 0;
            case OpponentNamesEnum.jester:
                return TheJester.GeneralStats.Losses > 0;
            case OpponentNamesEnum.pressure:
                return ThePressure.GeneralStats.Losses > 0;
            case OpponentNamesEnum.boss:
                return TheBoss.GeneralStats.Losses > 0;
        }

        return false;
    }

    //Returns the opponent profile associated with the specified name
    public OpponentProfile GetOpponentProfile(OpponentNamesEnum oppName)
    {
        // Covers local as well as the six AIs. Any other value returns null, so callers must check
        // the result.
        switch (oppName)
        {
            case OpponentNamesEnum.local:
                return Local;

            case OpponentNamesEnum.pilot:
                return ThePilot;

            case OpponentNamesEnum.circuit:
                return TheCircuit;

            case OpponentNamesEnum.wizard:
                return TheWizard;

            case OpponentNamesEnum.jester:
                return TheJester;

            case OpponentNamesEnum.pressure:
                return ThePressure;

            case OpponentNamesEnum.boss:
                return TheBoss;

            default:
                return null;
        }
    }

    //Takes all of the profiles from the server and makes them the player's new profiles
    public void Replace(string serverprofiles)
    {
        // An empty server response leaves every profile untouched.
        if (string.IsNullOrEmpty(serverprofiles))
        {
            return;
        }

        AIOpponentProfiles serverAIOpps = JsonConvert.DeserializeObject<AIOpponentProfiles>(serverprofiles);

        // The parsed object serves only as a source of values; the object overload copies them
        // into the existing profiles.
        Replace(serverAIOpps);
    }

    public void Replace(AIOpponentProfiles profiles)
    {
        // Each current profile is updated in place through its own Replace, so the same
        // OpponentProfile instances stay in use, along with any delegates attached to them. Both
        // this object and the argument need all seven entries set.
        Local.Replace(profiles.Local);
        ThePilot.Replace(profiles.ThePilot);
        TheCircuit.Replace(profiles.TheCircuit);
        TheWizard.Replace(profiles.TheWizard);
        TheJester.Replace(profiles.TheJester);
        ThePressure.Replace(profiles.ThePressure);
        TheBoss.Replace(profiles.TheBoss);
    }

    //Pulls the uploaded player records off the server and then combines it with the local profiles
    public void Combine(string serverprofiles, AIOpponentProfiles lastSyncStats)
    {
        // With no server data there is nothing to merge, so the local profiles stay as they are.
        if (string.IsNullOrEmpty(serverprofiles))
        {
            return;
        }

        AIOpponentProfiles serverAIOpps = JsonConvert.DeserializeObject<AIOpponentProfiles>(serverprofiles);

        // Each profile merges three inputs: its local values, the server copy and the snapshot
        // taken at the last sync. In ClockStats and CricketStats each field becomes local minus
        // snapshot plus server, so play since the last sync is added onto the server totals.
        // lastSyncStats must hold all seven entries.
        Local.Combine(serverAIOpps.Local, lastSyncStats.Local);
        ThePilot.Combine(serverAIOpps.ThePilot, lastSyncStats.ThePilot);
        TheCircuit.Combine(serverAIOpps.TheCircuit, lastSyncStats.TheCircuit);
        TheWizard.Combine(serverAIOpps.TheWizard, lastSyncStats.TheWizard);
        TheJester.Combine(serverAIOpps.TheJester, lastSyncStats.TheJester);
        ThePressure.Combine(serverAIOpps.ThePressure, lastSyncStats.ThePressure);
        TheBoss.Combine(serverAIOpps.TheBoss, lastSyncStats.TheBoss);
    }

    //Serializes a reduced copy of the profiles that holds only their stats
    public string SmallToString()
    {
        // The copy is built with the parameterless constructor, so no defaults are created. Each
        // field receives a fresh stats-only profile instead of the live one.
        AIOpponentProfiles copy = new AIOpponentProfiles()
        {
            Local = MinifiedProfile(Local),
            ThePilot = MinifiedProfile(ThePilot),
            TheCircuit = MinifiedProfile(TheCircuit),
            TheWizard = MinifiedProfile(TheWizard),
            TheJester = MinifiedProfile(TheJester),
            ThePressure = MinifiedProfile(ThePressure),
            TheBoss = MinifiedProfile(TheBoss)
        };

        // Uses the same settings as BaseProfileItem.ToString, so null members are left out of the
        // output.
        return JsonConvert.SerializeObject(copy, Formatting.None, new JsonSerializerSettings()
        {
            NullValueHandling = NullValueHandling.Ignore
        });
    }

    /// <summary>
    /// Builds a new profile and copies into it only the general stats and the X01, Clock and
    /// Cricket totals. Names, avatars, DartJson, XP rewards and TotalScoreStats are not carried
    /// over. Replace is called directly on the new profile's stat objects, so this relies on a new
    /// OpponentProfile already holding them.
    /// </summary>
    OpponentProfile MinifiedProfile(OpponentProfile profile)
    {
        OpponentProfile reducedProfile = new OpponentProfile();

        reducedProfile.GeneralStats.Replace(profile.GeneralStats);
        reducedProfile.TotalX01Stats.Replace(profile.TotalX01Stats);
        reducedProfile.TotalClockStats.Replace(profile.TotalClockStats);
        reducedProfile.TotalCricketStats.Replace(profile.TotalCricketStats);

        return reducedProfile;
    }
}
