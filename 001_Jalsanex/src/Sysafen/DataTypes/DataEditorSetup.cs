/*
 * Registers two Umbraco data editors by alias. Each one stores its value as text, and because
 * ValueEditorIsReusable is false, Umbraco does not reuse its value editor instance.
 */
using System;
using Umbraco.Cms.Core.PropertyEditors;

namespace Sysafen.DataTypes
{
    [DataEditor("MakeRestCallPropertyEditor", ValueType = "TEXT", ValueEditorIsReusable = false)]
    public class RestCallPropertyEditor : DataEditor
    {
        public RestCallPropertyEditor(IDataValueEditorFactory dataValueEditorFactory) : base(dataValueEditorFactory)
        {
        }
    }

    [DataEditor("YouTubePropertyEditor", ValueType = "TEXT", ValueEditorIsReusable = false)]
    public class YouTubePropertyEditor : DataEditor
    {
        public YouTubePropertyEditor(IDataValueEditorFactory dataValueEditorFactory) : base(dataValueEditorFactory)
        {
        }
    }
}
