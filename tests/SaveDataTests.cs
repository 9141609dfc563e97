/*
 * Serializes weapon save data to a JObject with the game's own serializer and reads it back. The
 * test checks that obscured fields appear in JSON as plain numbers and keep their values.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// Saves hold obscured values as plain numbers and load them back.
public class SaveDataTests
{
    [Fact]
    public void ObscuredValuesRoundTripAsPlainNumbers()
    {
        var weapon = new Weapon.SaveData
        {
            Name = "Turret",
            Position = new Vector3(1, 2, 0),
            Rotation = Quaternion.Euler(0, 0, 90),
            Params = new WeaponParams { Price = 150, Gears = 2, Level = 3, Experience = 700, Grade = 2 }
        };
        weapon.Params.Parameters.Add(new WeaponParameter(ParameterType.Damage, 4.5f));

        var json = JObject.FromObject(weapon, GameSaveData.GetSerializer());
        // Price must be a JSON integer rather than an object, and the Damage parameter keeps its
        // float value.
        Assert.Equal(JTokenType.Integer, json["Params"]["Price"].Type);
        Assert.Equal(150, (int)json["Params"]["Price"]);
        Assert.Equal(4.5f, (float)json["Params"]["Parameters"][0]["Value"]);

        // Reading back with the same serializer restores the name, position, level, experience and
        // Damage.
        var loaded = json.ToObject<Weapon.SaveData>(GameSaveData.GetSerializer());
        Assert.Equal("Turret", loaded.Name);
        Assert.Equal(new Vector3(1, 2, 0), (Vector3)loaded.Position);
        Assert.Equal(3, (int)loaded.Params.Level);
        Assert.Equal(700, (int)loaded.Params.Experience);
        Assert.Equal(4.5f, loaded.Params.GetParameter(ParameterType.Damage));
    }
}
