namespace PelvaNia.Framework
{
}
