/*
 * Mutable data holders with no behaviour of their own: BlocksDto carries two editing flags, a
 * validation limit and a list of BlockDto items, and each BlockDto names a content element type
 * key, an optional settings element type key, a label and an editor size.
 */
using NPoco;

namespace Jalsanex.Helpers.Schema
{
    public sealed class BlockDto
    {
        public BlockDto()
        {
        }

        public Guid? SettingsElementTypeKey { get; set; }

        public bool ForceHideContentEditorInOverlay { get; set; } = false;

        public Guid ContentElementTypeKey { get; set; } = Guid.Empty;

        public string Label { get; set; } = string.Empty;

        public string EditorSize { get; set; } = string.Empty;
    }

    public sealed class BlocksDto
    {
        public BlocksDto()
        {
        }

        public bool UseLiveEditing { get; set; }

        public bool UseInlineEditingAsDefault { get; set; }

        public List<BlockDto> Blocks { get; set; } = new List<BlockDto>();

        /// <summary>
        /// Starts as a bare object, so it is not null on a new instance.
        /// </summary>
        public object ValidationLimit { get; set; } = new object();
    }
}
