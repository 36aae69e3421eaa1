/*
 * Named integer error codes for decryption; Unknow is -1.
 */
namespace ZALRELIN.Device{public enum BBDecryptErrorCode:int{Unknow=-1,
SecretKeyError=333,UserNameOrPswError=3,NetWorkError=1,NoEnoughSpace=35,}}
