namespace PelvaNia.Framework {
}
