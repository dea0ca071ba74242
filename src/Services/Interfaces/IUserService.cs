/*
 * Declares user account operations: sign-in by encrypted address data or by mail and password,
 * one-time-code requests and checks, password setting and reset, lookups, paging, counting,
 * updates, deletion and whitelisting. Users are identified by plain strings, and three methods
 * also take a UserIdentity.
 */
using Com.Brimedor.Domains.Dtos;
using Com.Brimedor.Domains.Models.Request;
using Com.Brimedor.Models;
using Com.Brimedor.Models.Response;

namespace Com.Brimedor.Services.Interfaces
{
    public interface IUserService
    {
        /// <summary>
        /// Takes EncryptedData rather than a plain address and returns a UserConnected, the same
        /// result type as the mail login.
        /// </summary>
        Task<UserConnected> GetOrCreateUserByAddress(EncryptedData request);

        Task<UserDto> GetUserById(string userId);
        Task<UserDto> GetUserByAddress(UserIdentity user, string userId);

        Task<PaginationResult<UserDto>> GetAll(ListUserRequest request);

        Task<bool> DeleteUser(string userId);
        Task<bool> UpdateUser(UserIdentity user, string userId, UpdateUserRequest request);
        Task<UserConnected> LoginByMailAndPassword(LoginRequest request);
        Task<UserConnected> CreateUserByMail(string mail);
        Task<UserConnected> SetPassword(SetPasswordRequest request);
        /// <summary>
        /// Reports only whether the code request succeeded; the check itself is done by CheckOtp.
        /// </summary>
        Task<bool> GetOtpByMailAsync(MpcOtpRequest request);

        Task<MpcOtpCheckingResponse> CheckOtp(MpcOtpChecking request);
        Task<bool> UpdateUserStep(string id, int step);
        Task<bool> ToggleVoting(string id);

        Task<bool> RequestForResetPassword(string mail);

        /// <summary>
        /// Reuses SetPasswordRequest, the same request type that SetPassword takes.
        /// </summary>
        Task<bool> ResetPassword(SetPasswordRequest request);

        /// <summary>
        /// Returns a plain int count filtered by the CountRequest.
        /// </summary>
        Task<int> CountUsers(CountRequest request);
        Task<bool> DeleteMyAccount(UserIdentity user);
        Task<bool> Whitelist(WhitelistRequest request);
    }


}
