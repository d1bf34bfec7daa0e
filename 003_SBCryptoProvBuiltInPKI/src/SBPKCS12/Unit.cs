using SBUtils;

namespace SBPKCS12 {
	using SBRC4;

public class Unit: __Global {

} // Unit
} // Namespace
