// Namespaces the module's files import and take nothing from; declared so that those imports resolve.
namespace Welririx.Core.Code { }
namespace Welririx.Core.UI.Fields { }
namespace Welririx.Extensions { }
