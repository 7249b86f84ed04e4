using Jalsanex.Core.Halide;
using Jalsanex.Extensions;

namespace Jalsanex.Core.Models
{
    public class SyncBlockPickerValue
    {
        // NOTE The value stored as a data-type will be a comma-delimited string of Ids from the BlockContentTypeAlias's :BlockPickerPropertyAlias
        //      The result will be more Umbraco-esque, and again, at the UI level will present a Block List for edtiing
        //-----------------------------------------------------
        // Parent Content Type e.g. pages/columnCallout
        public string ParentContentTypeAlias { get; set; } = string.Empty;
        // Block List Property e.g. pageContent
        public string ParentBlockListPropertyAlias { get; set; } = string.Empty;
        // Block List Content Type e.g. columnCalloutItem
        public string BlockContentTypeAlias { get; set; } = string.Empty;
        /// <summary>
        /// Every alias defaults to empty rather than null, so IsValid can call HasValue on each one
        /// without a null check.
        /// </summary>
        public string BlockPickerPropertyAlias { get; set; } = string.Empty;
        public string BlockValuePropertyAlias { get; set; } = string.Empty;
        // Picker context
        public string PickerContentTypeAlias { get; set; } = string.Empty;
        public string PickerPropertyAlias { get; set; } = string.Empty;

        /// <summary>
        /// All seven aliases must have a value. A single empty alias marks the whole setting
        /// invalid, so callers should check this before using any alias.
        /// </summary>
        public bool IsValid
        {
            get
            {
                if (ParentContentTypeAlias.HasValue()
                    && ParentBlockListPropertyAlias.HasValue()
                    && BlockContentTypeAlias.HasValue()
                    && BlockPickerPropertyAlias.HasValue()
                    && BlockValuePropertyAlias.HasValue()
                    && PickerContentTypeAlias.HasValue()
                    && PickerPropertyAlias.HasValue()
                )
                    return true;

                return false;
            }
        }
    }
}
