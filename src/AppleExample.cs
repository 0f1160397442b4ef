/// <summary>
/// Empty generic scaffold in which each fruit type names its settings and data types, and each
/// manager is constrained to a fruit with matching ones.
/// </summary>
class Settings
{
}

class SavableData
{
}

class AppleSettings : Settings
{
}

class AppleData : SavableData
{
}

class Fruit<TSettings, TData> where TSettings : Settings where TData : SavableData
{
}

class Apple : Fruit<AppleSettings, AppleData>
{
}

class FruitsManager<TFruit, TSettings, TData> where TFruit : Fruit<TSettings, TData> where TSettings : Settings where TData : SavableData
{
}

class AppleManager : FruitsManager<Apple, AppleSettings, AppleData>
{
}
