namespace brabevex.I2cApi.DotNet
{
}
