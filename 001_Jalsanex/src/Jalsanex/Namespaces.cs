// Namespaces that the helpers import (PageHelpers, BlockHelpers, ContentHelpers, NotificationHelpers)
// but take no member from; declared here so their using directives resolve.

namespace Jalsanex.Features.ShortCodes { }

namespace Jalsanex.Features.HybridCaching { }

namespace Jalsanex.Models.Rendering { }

namespace Jalsanex.Models.Messaging { }

namespace Jalsanex.Attributes { }

namespace Jalsanex.Repositories { }

namespace Jalsanex.Actions.CacheRefreshers { }
