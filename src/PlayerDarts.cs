/*
 * Tracks, for each dart part id, whether the player owns it, whether it has been viewed and how it
 * unlocks. Saved statuses are loaded from JSON. SetupItems then walks the shop catalog from
 * Utils.GetShop to add any missing parts, refresh lock data and series names, and count all parts.
 * Combine later folds in statuses from the server, and lookups search dartStatus by unique_id.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

[System.Serializable]
public class PlayerDartStatus {
    [JsonProperty("u")] public string unique_id;
    [JsonProperty("o")] public int owned;
    [JsonProperty("v")] public int viewed;
    [JsonProperty("ta")] public int lock_target;
    [JsonProperty("ty")] public DartLockType lock_type;
    /// <summary>
    /// Filled from the shop catalog in SetupItems, since these two are JsonIgnore.
    /// </summary>
    [JsonIgnore] public string series_name;
    [JsonIgnore] public int price;

    public PlayerDartStatus() { }
}

[System.Serializable]
public class PlayerDarts : BaseProfileItem {
    [JsonProperty("ds")] public List<PlayerDartStatus> dartStatus;
    [SerializeField] private int _totalBits;

    public PlayerDarts() { }

    /// <summary>
    /// The nested deserialize goes through the parameterless constructor, so it does not re-run
    /// SetupItems. Its statuses are copied here and then merged with the catalog.
    /// </summary>
    public PlayerDarts(string json) {
        dartStatus = new List<PlayerDartStatus>();
        if (!string.IsNullOrEmpty(json)) {
            PlayerDarts stats = JsonConvert.DeserializeObject<PlayerDarts>(json);
            foreach (var dart in stats.dartStatus) {
                dartStatus.Add(dart);
            }
        }
        SetupItems();
    }

    public void SetupItems() {
        ShopContents data = JsonConvert.DeserializeObject<ShopContents>(Utils.GetShop());
        _totalBits = 0;
        foreach (var flight in data.flight_packs) {
            UpdateLists(flight);
        }
        foreach (var stem in data.stem_packs) {
            UpdateLists(stem);
        }
        foreach (var barrel in data.barrel_packs) {
            UpdateLists(barrel);
        }
        foreach (var point in data.point_packs) {
            UpdateLists(point);
        }
    }

    /// <summary>
    /// Counts each catalog dart in _totalBits and finds or appends its status, so repeated runs add
    /// no duplicates. Price is set only on a newly appended status. Lock data and series name are
    /// always refreshed from the catalog, and a price of 0 marks the part owned.
    /// </summary>
    private void UpdateLists(DartStyleContents bit) {
        foreach (DartSeriesContents series in bit.series) {
            foreach (DartContents dart in series.darts) {
                _totalBits += 1;
                PlayerDartStatus status = dartStatus.Find(s => s.unique_id == dart.unique_id);
                if (status == null) {
                    status = new PlayerDartStatus{unique_id = dart.unique_id, price = dart.price};
                    dartStatus.Add(status);
                }
                status.series_name = series.series_name;
                status.lock_type = dart.lock_type;
                status.lock_target = dart.lock_target;
                if (dart.price == 0) {
                    status.owned = 1;
                }
            }
        }
    }

    public PlayerDartStatus GetDartBitById(string unique_id) {
        return dartStatus.Find(s => s.unique_id == unique_id);
    }

    /// <summary>
    /// Locked parts are never reported as new. An unlocked id is expected to be present in
    /// dartStatus.
    /// </summary>
    public bool IsItemNew(string unique_id, DartLockType lock_type, int lock_target) {
        if (Utils.IsDartUnlocked(lock_type, lock_target)) {
            PlayerDartStatus status = dartStatus.Find(s => s.unique_id == unique_id);
            return status.viewed != 1;
        }
        return false;
    }

    public bool NewItemsAvailable() {
        foreach (PlayerDartStatus status in dartStatus) {
            if (status.viewed == 0 && Utils.IsDartUnlocked(status.lock_type, status.lock_target)) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// An unknown id counts as not purchased.
    /// </summary>
    public bool HasPurchasedDartBit(string unique_id) {
        PlayerDartStatus status = dartStatus.Find(s => s.unique_id == unique_id);
        return status != null ? status.owned == 1 : false;
    }

    /// <summary>
    /// Server statuses win for owned, viewed and lock data, while the local series_name and price
    /// are kept. Ids that only the server has are appended without them, and local-only ids stay.
    /// </summary>
    public void Combine(string player_darts) {
        if (string.IsNullOrEmpty(player_darts)) {
            return;
        }
        PlayerDarts serverDarts = JsonConvert.DeserializeObject<PlayerDarts>(player_darts);

        foreach (PlayerDartStatus serverStatus in serverDarts.dartStatus) {
            var status = serverStatus;
            var localStatus = dartStatus.Find(s => s.unique_id == status.unique_id);
            if (localStatus == null) {
                dartStatus.Add(status);
            } else {
                localStatus.owned = status.owned;
                localStatus.viewed = status.viewed;
                localStatus.lock_target = status.lock_target;
                localStatus.lock_type = status.lock_type;
            }
        }
    }
}
