/*
 * Describes a collection agency set up for a clinic: test and production URLs, an export counter,
 * the last export date and several optional flags.
 */
using System;

namespace PelleZo.ApiResponse
{
    public class CollectionAgency
    {
        public string IdCollectionAgency { get; set; }
        public string IdClinic { get; set; }

        public string Name { get; set; }
        public string TestURL { get; set; }
        public string ProdURL { get; set; }
        /// <summary>
        /// Nullable, so null stays distinct from false.
        /// </summary>
        public bool? OnProduction { get; set; }
        public bool? SendAutomatically { get; set; }
        public int? ExportCounter { get; set; }
        public DateTime? LastExportDate { get; set; }
        public bool? Payment { get; set; }
        public bool IsDefault { get; set; }
    }
}
