/*
 * Gives each entity a selector id that is created on first read and then reused.
 */
using Jalsanex.Extensions;

namespace Jalsanex.Models;

public class EntityBase
{
    private string _jsSelector;
    public string JsSelector
    {
        get
        {
            if (_jsSelector == null)
                _jsSelector = Strings.CreateUniqueId();
            return _jsSelector;
        }
    }
}
