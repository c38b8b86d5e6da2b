/*
 * Keeps the clinic's settings as an in-memory list of key–value entries that is loaded from the
 * setting endpoint and written back in one pass. LoadSettings must run first: until then lookups
 * return null, and SetSetting cannot add to the list. Changes go through SetSetting, which updates
 * an existing entry or appends a new one flagged IsNew. SaveSettings then inserts new entries and
 * updates modified ones. The named string properties are views over fixed keys and use ClinicId
 * for any entry they create.
 */
using SELRELIA.Library.Api;
using PelleZo.ApiResponse;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SELRELIA.Library.Classes
{
    public static class SettingsManagment
    {
        /// <summary>
        /// Null until LoadSettings runs; replaced as a whole on each load.
        /// </summary>
        public static List<Setting> Settings { get; set; }
        public static string ClinicId { get; set; }
        public static Setting? GetByName(string name)
        {
            if (Settings != null)
            {
                // Keys are compared with exact, case-sensitive string equality; if a key occurs
                // twice, only the first entry is ever read or changed.
                return Settings.FirstOrDefault(x => x.Key == name);
            }
            return null;
        }
        public static Setting CreateSetting(object value, string key, string idClinic)
        {
            Setting set = new Setting()
            {
                IdClinic = idClinic,
                Key = key,                
                IsNew = true
            };
            // The entry is only marked IsNew here; it reaches the server only when SaveSettings
            // runs.
            set.SetValue(value);

            return set;
        }
        public static void SetSetting(object value, string key, string idClinic)
        {
            Setting? set = GetByName(key);
            if (set is not null)
            {
                // Compares the value's string form with the stored Value, so writing an unchanged
                // value leaves the entry untouched; value must not be null, since ToString is
                // called on it.
                if(value.ToString() != set.Value)
                {
                    set.SetValue(value);                    
                }
            }
            else
            {
                set = CreateSetting(value, key, idClinic);

                // Settings must already be loaded, because a null list cannot be added to.
                Settings.Add(set);
            }
        }
        public static async Task SaveSettings(EndpointFactory _endpointFactory)
        {
            foreach (Setting s in Settings)
            {
                if (s.IsNew)
                {
                    await _endpointFactory.SettingEndpoint.InsertSetting(s);
                    // The flag is cleared only after the insert succeeds, so a failed call stops
                    // the loop and leaves this and all later entries pending for the next
                    // SaveSettings.
                    s.IsNew = false;
                }
                else if (s.IsModified)
                {
                    await _endpointFactory.SettingEndpoint.UpdateSetting(s);
                    s.IsModified = false;
                }
            }
        }

        public static async Task LoadSettings(EndpointFactory endpointFactory, string idClinic)
        {
            // Discards every unsaved in-memory change, including entries still flagged IsNew.
            Settings = new List<Setting>(await endpointFactory.SettingEndpoint.GetAll(idClinic));
        }

        public static string ConditionOfPayment
        {
            get { 
                Setting? set = GetByName("ConditionOfPayment");
                // Returns null when no entry with this key has been loaded.
                return set?.GetDynamic(typeof(string));
            }
            set
            {                
                SetSetting(value, "ConditionOfPayment", ClinicId);
            }
        }

        public static string CostEstimateFinalText
        {
            get
            {
                Setting? set = GetByName("CostEstimateFinalText");
                return set?.GetDynamic(typeof(string));
            }
            set
            {
                SetSetting(value, "CostEstimateFinalText", ClinicId);
            }
        }

        public static string CostEstimateText
        {
            get
            {
                Setting? set = GetByName("CostEstimateText");
                return set?.GetDynamic(typeof(string));
            }
            set
            {
                SetSetting(value, "CostEstimateText", ClinicId);
            }
        }

        public static string InvoiceFinalText
        {
            get
            {
                Setting? set = GetByName("InvoiceFinalText");
                return set?.GetDynamic(typeof(string));
            }
            set
            {
                SetSetting(value, "InvoiceFinalText", ClinicId);
            }
        }

        public static string InvoiceStaticRemark
        {
            get
            {
                var set = GetByName("InvoiceStaticRemark");
                return set?.GetDynamic(typeof(string));
            }
            set
            {
                SetSetting(value, "InvoiceStaticRemark", ClinicId);
            }
        }
    }
}
