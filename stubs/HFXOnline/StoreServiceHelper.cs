// Replacement for the maker's HFXOnline.Houston StoreServiceHelper: builds StoreData from the dynamic store's JSON.
//
// The JSON (every list and field may be left out; ids are unsigned integers, dates ISO 8601 in UTC):
// {
//   "items":           [ { "id": 1, "title": "$[100:Gold]", "description": "...",
//                          "params": { "class": "gold", "logicalName": "gold" } } ],
//   "categories":      [ { "id": 258, "categoryName": "hardCurrency", "tradeIds": [ 10 ] } ],
//   "promos":          [ { "id": 5, "startDate": "2017-06-01T00:00:00Z", "endDate": "2017-06-08T00:00:00Z" } ],
//   "packs":           [ { "productId": "gold_100", "price": 0.99 } ],
//   "primaryTrades":   [ { "id": 10, "productId": "gold_100", "gettings": [ { "itemId": 1, "quantity": 100 } ],
//                          "categoryIds": [ 258 ], "promoIds": [ 5 ], "args": { "bundleTier": "small" } } ],
//   "secondaryTrades": [ { "id": 20, "cost": { "itemId": 2, "quantity": 500 },
//                          "gettings": [ { "itemId": 3, "quantity": 1 } ], "categoryIds": [], "promoIds": [], "args": {} } ]
// }
// A promo without "endDate" never ends (StoreHelper.k_defaultEndDate); one without "startDate" has always begun.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using HFXOnline.Houston.DataModel;

namespace HFXOnline.Houston.Services
{
    public static class StoreServiceHelper
    {
        /// <summary>The store described by the JSON, or null when there is no JSON.</summary>
        public static StoreData MakeStoreData(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }

            using (JsonDocument document = JsonDocument.Parse(json))
            {
                JsonElement root = document.RootElement;
                return new StoreData(
                    ReadList(root, "items", ReadItem),
                    ReadList(root, "categories", ReadCategory),
                    ReadList(root, "promos", ReadPromo),
                    ReadList(root, "packs", ReadPack),
                    ReadList(root, "primaryTrades", ReadPrimaryTrade),
                    ReadList(root, "secondaryTrades", ReadSecondaryTrade));
            }
        }

        static StoreData.Item ReadItem(JsonElement e)
        {
            return new StoreData.Item
            {
                id = ReadUInt(e, "id"),
                title = ReadString(e, "title"),
                description = ReadString(e, "description"),
                parameters = ReadStringDictionary(e, "params"),
            };
        }

        static StoreData.Category ReadCategory(JsonElement e)
        {
            return new StoreData.Category
            {
                id = ReadUInt(e, "id"),
                categoryName = ReadString(e, "categoryName"),
                tradeIds = new HashSet<uint>(ReadList(e, "tradeIds", x => x.GetUInt32())),
            };
        }

        static StoreData.Promo ReadPromo(JsonElement e)
        {
            return new StoreData.Promo
            {
                id = ReadUInt(e, "id"),
                startDate = ReadDate(e, "startDate", DateTime.MinValue),
                endDate = ReadDate(e, "endDate", StoreHelper.k_defaultEndDate),
            };
        }

        static StoreData.Pack ReadPack(JsonElement e)
        {
            JsonElement price;
            return new StoreData.Pack
            {
                productId = ReadString(e, "productId"),
                price = e.TryGetProperty("price", out price) ? price.GetSingle() : 0f,
            };
        }

        static StoreData.PrimaryTrade ReadPrimaryTrade(JsonElement e)
        {
            var trade = new StoreData.PrimaryTrade { productId = ReadString(e, "productId") };
            ReadTrade(e, trade);
            return trade;
        }

        static StoreData.SecondaryTrade ReadSecondaryTrade(JsonElement e)
        {
            JsonElement cost;
            var trade = new StoreData.SecondaryTrade { cost = e.TryGetProperty("cost", out cost) ? ReadItemQuantity(cost) : null };
            ReadTrade(e, trade);
            return trade;
        }

        static void ReadTrade(JsonElement e, StoreData.Trade trade)
        {
            trade.id = ReadUInt(e, "id");
            trade.gettings.AddRange(ReadList(e, "gettings", ReadItemQuantity));
            trade.categoryIds.AddRange(ReadList(e, "categoryIds", x => x.GetUInt32()));
            trade.promoIds.AddRange(ReadList(e, "promoIds", x => x.GetUInt32()));
            trade.args = ReadStringDictionary(e, "args");
        }

        static StoreData.ItemQuantity ReadItemQuantity(JsonElement e)
        {
            return new StoreData.ItemQuantity { itemId = ReadUInt(e, "itemId"), quantity = ReadUInt(e, "quantity") };
        }

        static T[] ReadList<T>(JsonElement e, string name, Func<JsonElement, T> read)
        {
            JsonElement list;
            if (!e.TryGetProperty(name, out list) || list.ValueKind != JsonValueKind.Array)
            {
                return new T[0];
            }

            var result = new T[list.GetArrayLength()];
            int i = 0;
            foreach (JsonElement x in list.EnumerateArray())
            {
                result[i++] = read(x);
            }
            return result;
        }

        static uint ReadUInt(JsonElement e, string name)
        {
            JsonElement value;
            return e.TryGetProperty(name, out value) ? value.GetUInt32() : 0u;
        }

        static string ReadString(JsonElement e, string name)
        {
            JsonElement value;
            return e.TryGetProperty(name, out value) ? ValueText(value) : null;
        }

        static DateTime ReadDate(JsonElement e, string name, DateTime absent)
        {
            JsonElement value;
            if (!e.TryGetProperty(name, out value))
            {
                return absent;
            }
            return DateTime.Parse(value.GetString(), CultureInfo.InvariantCulture,
                                  DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
        }

        static Dictionary<string, string> ReadStringDictionary(JsonElement e, string name)
        {
            var result = new Dictionary<string, string>();
            JsonElement map;
            if (e.TryGetProperty(name, out map) && map.ValueKind == JsonValueKind.Object)
            {
                foreach (JsonProperty p in map.EnumerateObject())
                {
                    result[p.Name] = ValueText(p.Value);
                }
            }
            return result;
        }

        /// <summary>A string's value, null for null, other values (numbers, booleans) as their JSON text.</summary>
        static string ValueText(JsonElement value)
        {
            switch (value.ValueKind)
            {
            case JsonValueKind.String: return value.GetString();
            case JsonValueKind.Null: return null;
            default: return value.GetRawText();
            }
        }
    }
}
