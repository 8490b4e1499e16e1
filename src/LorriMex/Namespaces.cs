// Namespaces that files name only in using lines.
namespace SimpleJSON { }
namespace RProp { }
namespace VectorExtensions { }
namespace ZaldeZa.Demo { }
namespace RemODE_Demo { }
namespace QPL { }
namespace RField { }
namespace RPkg { }
namespace R_Set { }
namespace R_Geo { }
namespace R_Eng { }
namespace RRows { }
namespace RSection { }
namespace LorriMex.Parser { }
