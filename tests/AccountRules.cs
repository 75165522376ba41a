/*
 * Runs account-side game code inside the test process and checks its rules from the results.
 * EncryptedPlayerPrefs must reject a value whose checksum, key index or checksum entry no longer
 * matches. Settings.Translate turns server codes into player text. User.Update copies a server
 * reply into User, the song licenses and the saved values. DataManager parses award lines and
 * picks countries. Tests that touch User, DataManager.instance or the engine run inside
 * InProcess.WithEngine, which starts a fresh offline engine and puts DataManager.instance back
 * afterwards, because these statics are shared between tests.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Rules under the account jobs, in-process: saved-value checksums, server replies into User, error texts, award data.
public class AccountRules
{

    /// <summary>
    /// The object is made inactive before the component is added, so the DataManager sits on an
    /// inactive object and each test fills its songs or countries by hand.
    /// </summary>
    static DataManager NewDataManager()
    {
        var go = new GameObject("DM");
        go.SetActive(false);
        return go.AddComponent<DataManager>();
    }

    [Fact]
    public void EncryptedPlayerPrefs_ValueChangedBehindItsBackReadsAsDefault()
    {
        // A fresh GUID suffix keeps these keys apart from values other tests or runs have saved.
        string k = "rules_" + Guid.NewGuid().ToString("N");
        const string name = "a player name longer than fifteen";
        EncryptedPlayerPrefs.SetString(k + "s", name);
        Assert.Equal(name, EncryptedPlayerPrefs.GetString(k + "s", "none"));
        Assert.True(EncryptedPlayerPrefs.HasKey(k + "s"));
        // Writing through plain PlayerPrefs replaces the stored text without its checksum, so the
        // encrypted getter falls back to the default and HasKey reports false.
        PlayerPrefs.SetString(k + "s", name.Substring(0, name.Length - 1) + "X");
        Assert.Equal("none", EncryptedPlayerPrefs.GetString(k + "s", "none"));
        Assert.False(EncryptedPlayerPrefs.HasKey(k + "s"));

        EncryptedPlayerPrefs.SetInt(k + "i", 120);
        Assert.Equal(120, EncryptedPlayerPrefs.GetInt(k + "i", -1));
        // The same rule holds for ints: 120 saved, then 9120 written raw, reads back as the
        // default -1.
        PlayerPrefs.SetInt(k + "i", 9120);
        Assert.Equal(-1, EncryptedPlayerPrefs.GetInt(k + "i", -1));

        EncryptedPlayerPrefs.SetFloat(k + "f", -0.25f);
        Assert.Equal(-0.25f, EncryptedPlayerPrefs.GetFloat(k + "f", 7));
        PlayerPrefs.SetFloat(k + "f", 0.75f);
        Assert.Equal(7f, EncryptedPlayerPrefs.GetFloat(k + "f", 7));

        // The checksum is tied to the key it was made with, and must be there.
        EncryptedPlayerPrefs.SetString(k + "u", "us");
        // Moves the saved key index one step on, wrapping at keys.Length (index i becomes (i+1)
        // mod keys.Length), so the checksum is checked with a different key than the one that made
        // it.
        PlayerPrefs.SetInt(k + "u_used_key", (PlayerPrefs.GetInt(k + "u_used_key") + 1) % EncryptedPlayerPrefs.keys.Length);
        Assert.Equal("none", EncryptedPlayerPrefs.GetString(k + "u", "none"));
        EncryptedPlayerPrefs.SetString(k + "c", "us");
        PlayerPrefs.DeleteKey(k + "c_checksum");
        Assert.Equal("none", EncryptedPlayerPrefs.GetString(k + "c", "none"));
        // A key that was never set reads as the given default.
        Assert.Equal(5, EncryptedPlayerPrefs.GetInt(k + "never", 5));

        EncryptedPlayerPrefs.SetInt(k + "d", 3);
        EncryptedPlayerPrefs.DeleteKey(k + "d");
        // DeleteKey must remove the value and all three companion entries: _checksum, _used_key
        // and _type.
        Assert.False(PlayerPrefs.HasKey(k + "d") || PlayerPrefs.HasKey(k + "d_checksum") || PlayerPrefs.HasKey(k + "d_used_key") || PlayerPrefs.HasKey(k + "d_type"));
    }

    [Fact]
    public void Translate_ServerErrorCodesToPlayerMessages()
    {
        // A bad_word_ code puts the word after the prefix in brackets; connection_error maps to an
        // empty message.
        Assert.Equal("You can't use the word [heck]", Settings.Translate("bad_word_heck"));
        Assert.Equal("This username is taken.", Settings.Translate("username_taken"));
        Assert.Equal("Session error.", Settings.Translate("session_error"));
        Assert.Equal("", Settings.Translate("connection_error"));
    }

    [Fact]
    public void UserUpdate_TakesTheServerAccount_MergesAwards_LicensesSongs_StoresValues() => InProcess.WithEngine(() =>
    {
        var dm = NewDataManager();
        dm.songs = new List<Song> { new Song("Night Drive", "Night Drive", "h1", false), new Song("Tutorial", "Tutorial", "h2", true) };
        DataManager.instance = dm;
        // Seeding A1 lets the merge be seen: the reply lists A2 then A1, and the result keeps A1
        // first and adds A2 only once.
        User.achievements.Clear();
        User.achievements.Add("A1");
        int count = User.updateCount;
        User.Update((Dictionary<string, object>)MiniJSON.Json.Deserialize(
            "{\"id\":\"42\",\"session_id\":\"s42\",\"username\":\"Zoe\",\"coins\":\"130\",\"avatar\":\"4\",\"country\":\"fr\",\"fb_id\":\"f9\",\"twitter_id\":null," +
            "\"total_points\":\"7000\",\"ads_disabled_permanently\":\"0\",\"ads_disabled\":\"2099-01-02 03:04:05\"," +
            "\"songs\":[\"Night Drive\",\"Gone\"],\"licenses\":[\"lic-1\",\"lic-2\"],\"achievements\":[\"A2\",\"A1\"]}"));
        // Each Update call raises updateCount by one.
        Assert.Equal(count + 1, User.updateCount);
        // The reply's numeric strings ("42", "130", "7000") come out as ints, and twitter_id null
        // stays null here but is saved as "".
        Assert.Equal((42, "s42", "Zoe", 130, "4", "fr", "f9", null, 7000), (User.id, User.session, User.name, User.coins, User.avatar, User.country, User.fbId, User.twitterId, User.totalPoints));
        Assert.Equal(new[] { "A1", "A2" }, User.achievements);
        // Licenses pair with the reply's songs by position: Night Drive gets lic-1, Gone has no
        // local song, and Tutorial is not in the reply, so its license stays empty.
        Assert.Equal("lic-1", dm.songs[0].license);
        Assert.Equal("", dm.songs[1].license);
        Assert.True(User.adsDisabled);
        // The ads_disabled date is read as UTC, and a date still in the future turns ads off.
        Assert.Equal(new DateTime(2099, 1, 2, 3, 4, 5, DateTimeKind.Utc), User.adsDisabledDate.ToUniversalTime());
        // What the next launch reads back.
        Assert.Equal("Zoe", EncryptedPlayerPrefs.GetString("username", ""));
        Assert.Equal(130, EncryptedPlayerPrefs.GetInt("coins", 0));
        Assert.Equal(42, EncryptedPlayerPrefs.GetInt("id", 0));
        Assert.Equal("", EncryptedPlayerPrefs.GetString("twitter_id", "x"));
        Assert.Equal("A1,A2", EncryptedPlayerPrefs.GetString("achievements", ""));
        Assert.Equal("lic-1", EncryptedPlayerPrefs.GetString("license_Night Drive", ""));

        // Builds a minimal reply that differs only in the two ad fields.
        string Ads(string permanently, string date) => "{\"id\":\"42\",\"session_id\":\"s42\",\"username\":\"Zoe\",\"coins\":\"0\",\"avatar\":\"4\",\"country\":\"fr\"," +
            "\"total_points\":\"0\",\"ads_disabled_permanently\":\"" + permanently + "\",\"ads_disabled\":\"" + date + "\",\"songs\":[],\"licenses\":[],\"achievements\":[]}";
        User.Update((Dictionary<string, object>)MiniJSON.Json.Deserialize(Ads("0", "2001-01-01 00:00:00")));
        Assert.False(User.adsDisabled);
        // An all-zero date leaves ads on and sets adsDisabledDate to tick 0.
        User.Update((Dictionary<string, object>)MiniJSON.Json.Deserialize(Ads("0", "0000-00-00 00:00:00")));
        Assert.False(User.adsDisabled);
        Assert.Equal(0L, User.adsDisabledDate.Ticks);
        // The permanent flag turns ads off even with a zero date, and it is saved as 1.
        User.Update((Dictionary<string, object>)MiniJSON.Json.Deserialize(Ads("1", "0000-00-00 00:00:00")));
        Assert.True(User.adsDisabled);
        Assert.Equal(1, EncryptedPlayerPrefs.GetInt("ads_disabled_permanently", 0));
        // The server taking it back turns ads on again (and leaves no ads-off state to later tests).
        User.Update((Dictionary<string, object>)MiniJSON.Json.Deserialize(Ads("0", "0000-00-00 00:00:00")));
        Assert.False(User.adsDisabled);
    });

    [Fact]
    public void ConvertDate_ServerTimeIsUtcShownLocal() => InProcess.WithEngine(() =>
    {
        // The current TZ is kept so the finally block can put it back.
        string tz = Environment.GetEnvironmentVariable("TZ");
        Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
        // TimeZoneInfo caches the local zone, so the cache is cleared after TZ changes for the new
        // zone to take effect.
        TimeZoneInfo.ClearCachedData();
        try
        {
            DateTime d = User.ConvertDate("2031-11-04 22:06:07");
            // Tokyo is UTC+9, so 2031-11-04 22:06:07 UTC becomes 07:06:07 on 5 November, marked
            // Local; new DateTime(d.Ticks) drops the Kind to compare only the clock time.
            Assert.Equal((DateTimeKind.Local, new DateTime(2031, 11, 5, 7, 6, 7)), (d.Kind, new DateTime(d.Ticks)));
            Assert.Equal(new DateTime(0L), User.ConvertDate("0000-00-00 00:00:00"));
        }
        finally
        {
            // Restoring TZ and clearing the cache again keeps later tests on the machine's own
            // zone.
            Environment.SetEnvironmentVariable("TZ", tz);
            TimeZoneInfo.ClearCachedData();
        }
    });

    [Fact]
    public void AwardData_SplitsFourFieldsWithEscapes_FewerFieldsThrow()
    {
        // Fields are split on ';' and trimmed, then %3B becomes ';' and %0A a newline, so escaped
        // semicolons never split a field.
        var a = new DataManager.AwardData(" ID_X ; Semi%3Bcolon ; One%0ATwo%3B ; Cat%3Begory ");
        Assert.Equal(("ID_X", "Semi;colon", "One\nTwo;", "Cat;egory"), (a.id, a.name, a.description, a.category));
        // With only three fields the fourth index is out of range and the constructor throws.
        Assert.Throws<IndexOutOfRangeException>(() => new DataManager.AwardData("ID_Y;Name;Description"));
    }

    [Fact]
    public void Countries_ExactCodeElseRestOfTheWorld() => InProcess.WithEngine(() =>
    {
        var dm = NewDataManager();
        DataManager.Country C(string code) => new DataManager.Country { code = code, name = code };
        // The "++" entry is the one any unknown code falls back to.
        dm.countries = new[] { C("us"), C("++"), C("fr") };
        Assert.Equal("fr", dm.GetCountry("fr").code);
        Assert.Equal("++", dm.GetCountry("xx").code);
        DataManager.instance = dm;
        User.country = "xx";
        // User.countryObject looks up User.country through DataManager.instance, which is why
        // instance is set first.
        Assert.Equal("++", User.countryObject.code);
        User.country = "us";
        Assert.Equal("us", User.countryObject.code);
        dm.countries = new[] { C("us") };
        // Without a "++" entry an unknown code gives null.
        Assert.Null(dm.GetCountry("xx"));
    });
}
