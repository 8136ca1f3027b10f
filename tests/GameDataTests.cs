/*
 * Checks the game data classes against the data file and across restarts, and checks the rule
 * helpers' results. The data test reflects over every GameDataEditor type implementing IGDEData,
 * builds one instance per key of its schema and compares its saved dictionary field by field with
 * the file's entry. A changed price is written into the save folder, read back by a second run and
 * undone by its reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameDataEditor;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public class GameDataTests
    {
        [Fact]
        public void EachDataClassFillsFromTheFileAndAChangedValueIsSavedUntilReset()
        {
            string folder;
            // The file maps each key to an entry whose _gdeSchema names its schema; entries are
            // kept as JObjects keyed by name.
            Dictionary<string, JObject> file = JObject.Parse(System.IO.File.ReadAllText(
                System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "gde_data.json")))
                .Properties().ToDictionary(p => p.Name, p => (JObject)p.Value);

            using (GameRun run = new GameRun())
            {
                folder = run.SaveFolder;
                run.Start();

                Type[] classes = typeof(GDEObjectPoolData).Assembly.GetTypes()
                    .Where(t => t.Namespace == "GameDataEditor" && typeof(IGDEData).IsAssignableFrom(t)).ToArray();
                Assert.True(classes.Length >= 18);
                foreach (Type type in classes)
                {
                    // The probe instance only supplies SchemaName; its key is removed from the
                    // list below so that only keys from the file are counted.
                    IGDEData probe = (IGDEData)Activator.CreateInstance(type, "probe_" + type.Name);
                    List<string> keys;
                    Assert.True(GDEDataManager.GetAllDataKeysBySchema(probe.SchemaName(), out keys), type.Name);
                    keys.Remove("probe_" + type.Name);
                    // The schema must hold exactly as many keys as the file has entries of that
                    // schema.
                    Assert.Equal(file.Count(p => (string)p.Value["_gdeSchema"] == probe.SchemaName()), keys.Count);
                    foreach (string key in keys)
                    {
                        JObject loaded = JObject.FromObject(((IGDEData)Activator.CreateInstance(type, key)).SaveToDict());
                        foreach (JProperty field in file[key].Properties())
                        {
                            // Every field in the file must match after normalization; fields only
                            // the class writes are not checked. The key and field name label a
                            // failure.
                            Assert.True(JToken.DeepEquals(Normalize(field.Value), Normalize(loaded[field.Name])), key + "." + field.Name);
                        }
                    }
                }

                GDEVehicleData vehicle = new GDEVehicleData(GDEItemKeys.Vehicle_vhc_Ace_01);
                Assert.Equal(300, vehicle.price);
                // Set inside the first run; the second run on the same folder must read 123 back.
                vehicle.price = 123;
            }

            using (GameRun run = new GameRun(folder))
            {
                run.Start();
                GDEVehicleData vehicle = new GDEVehicleData(GDEItemKeys.Vehicle_vhc_Ace_01);
                Assert.Equal(123, vehicle.price);

                // Reset_price brings back the file's 300, and a new instance sees the reset too.
                vehicle.Reset_price();
                Assert.Equal(300, vehicle.price);
                Assert.Equal(300, new GDEVehicleData(GDEItemKeys.Vehicle_vhc_Ace_01).price);
            }
        }

        // Numbers compare by value (the file writes 3.0 where a class holds 3).
        private static JToken Normalize(JToken token)
        {
            if (token == null)
            {
                return null;
            }
            // A number becomes a double rounded to 4 decimals, so an integer 3 and a float 3.0
            // both give 3.0 and compare equal.
            if (token.Type == JTokenType.Integer || token.Type == JTokenType.Float)
            {
                return new JValue(Math.Round(token.Value<double>(), 4));
            }
            JToken copy = token.DeepClone();
            // For arrays and objects every nested number in a copy is rounded; ToList takes all
            // matches before any value is changed.
            foreach (JValue value in copy.SelectTokens("..*").OfType<JValue>().ToList())
            {
                if (value.Type == JTokenType.Integer || value.Type == JTokenType.Float)
                {
                    value.Value = Math.Round(value.Value<double>(), 4);
                }
            }
            return copy;
        }

        [Fact]
        public void TheRulesFollowTheTargetsTheVehicleAndTheEnums()
        {
            using (GameRun run = new GameRun())
            {
                run.Start();

                // All hits the player, Citizen hits police but not the player, and Player does not
                // hit peaceful citizens.
                Assert.True(GameLogicUtility.IsHittableAttack(Common.ETargetType.All, Common.ECitizenType.Player));
                Assert.True(GameLogicUtility.IsHittableAttack(Common.ETargetType.Citizen, Common.ECitizenType.Police));
                Assert.False(GameLogicUtility.IsHittableAttack(Common.ETargetType.Citizen, Common.ECitizenType.Player));
                Assert.False(GameLogicUtility.IsHittableAttack(Common.ETargetType.Player, Common.ECitizenType.PeacefulCitizen));

                GDEVehicleData current = CoreManager.Instance.CurrentVehicleData;
                // Max HP and skill count are the current vehicle's base values plus the user's
                // status increments, truncated to int.
                Assert.Equal(current.max_health + (int)CoreManager.Instance.GetUserStatus(Common.UserStatusType.Vehicle_HP_Max_Increment),
                    GameLogicUtility.CalculateMaxHP());
                Assert.Equal(current.max_ammo_count + (int)CoreManager.Instance.GetUserStatus(Common.UserStatusType.Vehicle_Skill_Max_Count),
                    GameLogicUtility.CalculateMaxSkillCount());

                // Values past the last rarity or equipment type map to None rather than failing.
                Assert.Equal(Common.Rarity.Myth, GameLogicUtility.ConvertToRarity(5));
                Assert.Equal(Common.Rarity.None, GameLogicUtility.ConvertToRarity(6));
                Assert.Equal(Common.StudioEquipmentType.None, GameLogicUtility.ConvertToSEQType(11));

                HashSet<int> rolled = new HashSet<int>();
                // With the seed GameRun fixes, 200 draws must cover exactly 3, 4 and 5, so both
                // bounds are inclusive and nothing falls outside.
                for (int i = 0; i < 200; ++i)
                {
                    rolled.Add(GameLogicUtility.CalculateDamage(3, 5));
                }
                Assert.Equal(new[] { 3, 4, 5 }, rolled.OrderBy(d => d));
                Assert.Empty(run.Errors);
            }
        }
    }
}
