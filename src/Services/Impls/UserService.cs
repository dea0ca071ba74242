/*
 * Manages user accounts: lookups, OAuth sign-in from an encrypted payload, mail signup with
 * password setting, mail and password login, profile updates, password reset, soft deletion and
 * per-user flags. Every database change goes through one shared UnitOfWork, where repository
 * updates are persisted only when Complete is called. Session tokens are HMAC-SHA256 JWTs signed
 * with Secret32Key, produced by GenerateJWTToken and checked by GetPrincipalFromToken; the same
 * key decrypts the OAuth payload. One-time passwords come from an external auth host over HTTP,
 * first get_otp and then login_otp with the same seed. New OAuth users are whitelisted through the
 * smart-contract service, and outgoing mails are inserted as scheduled mail requests rather than
 * sent inline.
 */
using Com.Brimedor.Domains.DTOs.Assemblers;
using Com.Brimedor.Domains.Dtos;
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Domains.Models.Request;
using Com.Brimedor.Infrastructure;
using Com.Brimedor.Infrastructure.Helpers;
using Com.Brimedor.Services.Interfaces;
using Com.Brimedor.Models;
using Com.Brimedor.Models.Request;
using Com.Brimedor.Models.Response;
using Com.Brimedor.Repositories;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace Com.Brimedor.Services.Impls
{
    public class UserService : IUserService
    {
        /// <summary>
        /// Shared unit of work; each method here that changes data calls Complete after its Update
        /// or Insert calls, otherwise nothing would be saved.
        /// </summary>
        private readonly UnitOfWork _uow;
        /// <summary>
        /// Settings are read once from IOptions in the constructor; Secret32Key both decrypts OAuth
        /// payloads and signs and validates JWTs.
        /// </summary>
        private readonly AppSettings _appSettings;
        private readonly IMailingService _mailingService;
        private readonly IWebHostEnvironment _env;
        private readonly IArtheraSMPService _artheraSMPService;

        /// <summary>
        /// Only appSettings is unwrapped here, by reading its Value once; the other dependencies
        /// are stored as given.
        /// </summary>
        public UserService(UnitOfWork uow, IOptions<AppSettings> appSettings, IWebHostEnvironment env, IMailingService mailingService, IArtheraSMPService artheraSMPService)
        {
            _uow = uow;
            _appSettings = appSettings.Value;
            _env = env;
            _mailingService = mailingService;
            _artheraSMPService = artheraSMPService;
        }

        /// <summary>
        /// Looks up a user by address with no check on who is asking, throwing USER_NOT_FOUND when
        /// the repository returns null.
        /// </summary>
        public async Task<UserDto> GetUserById(string address)
        {
            try
            {
                var user = await _uow.UserRepository.GetUserByAddress(address);

                if (user == null)
                {
                    throw new Exception("USER_NOT_FOUND");
                }

                return UserAssembler.ToUserDto(user);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Same lookup as GetUserById, but authorised: a caller may read only their own record
        /// unless their role is SUPERADMIN. A refused read reuses USER_NOT_FOUND, so a refusal and
        /// a missing user give the same error.
        /// </summary>
        public async Task<UserDto> GetUserByAddress(UserIdentity usr, string address)
        {
            try
            {
                var user = await _uow.UserRepository.GetUserByAddress(address);

                // Example: a caller with UserId "a" and role USER asking for "b" fails even if "b"
                // exists, while a SUPERADMIN asking for "b" succeeds. A null usr.Role never equals
                // SUPERADMIN.
                if (
                    user == null 
                    || (
                        !usr.Role.Equals(Role.SUPERADMIN) 
                        && !usr.UserId.Equals(address)
                    )
                    )
                {
                    throw new Exception("USER_NOT_FOUND");
                }

                return UserAssembler.ToUserDto(user);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Handles OAuth sign-in. The payload is decrypted, then a soft-deleted user is revived, a
        /// missing user is created, or an active user is reused unchanged. It returns a DTO
        /// carrying a fresh three-day JWT.
        /// </summary>
        public async Task<UserConnected> GetOrCreateUserByAddress(EncryptedData request)
        {
            try
            {
                // Decryption uses the same Secret32Key as JWT signing; a payload without an
                // Address is rejected before any database access.
                var payload = EncryptionHelper.Decrypt<OAuthRequest>(request, _appSettings.Secret32Key);

                if(payload == null || payload.Address == null)
                {
                    throw new Exception("ADDRESS_MISSING");
                }

                var user = await _uow.UserRepository.GetUserByAddress(payload.Address);

                // A soft-deleted account is revived in place. Its mail and last name are
                // overwritten from the payload, DeletedAt is cleared and Step is reset to 0, then
                // the new-user mail is scheduled just as for a fresh account.
                if (user != null && user.DeletedAt != null)
                {
                    user.Email = payload.Email;
                    user.Lastname = payload.Name;
                    user.DeletedAt = null;
                    user.Step = 0;
                    var res = _uow.UserRepository.Update(user);
                    _uow.Complete();

                    var contentToSend = _mailingService.CreateNewUserMailContent(user);
                    await _mailingService.InsertNewMail(new ScheduledMailCreateRequest()
                    {
                        Subject = contentToSend.Subject,
                        Content = contentToSend.Content,
                        EmailSender = _appSettings.MailSettings.EmailNoReply,
                        EmailReceivers = user.Email
                    });
                }

                // Reached only when no record exists at all; an active user skips both branches
                // and just receives a token.
                if (user == null)
                {
                    // CreateUserByAddress saves the user and attempts the whitelist call before
                    // the mail is scheduled here.
                    user = await CreateUserByAddress(payload);

                    var contentToSend = _mailingService.CreateNewUserMailContent(user);
                    await _mailingService.InsertNewMail(new ScheduledMailCreateRequest()
                    {
                        Subject = contentToSend.Subject,
                        Content = contentToSend.Content,
                        EmailSender = _appSettings.MailSettings.EmailNoReply,
                        EmailReceivers = user.Email
                    });
                }

                // GenerateJWTToken fills AccessToken and TokenExpiration through its ref
                // parameter, so it must run after the DTO is built from the final user state.
                var userConnected = UserAssembler.ToUserConnectedDto(user);
                GenerateJWTToken(ref userConnected);

                return userConnected;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Builds and saves a user from the OAuth payload, using the address as UserId; the
        /// configured AdminAddressId gets SUPERADMIN and every other address gets USER.
        /// </summary>
        private async Task<User> CreateUserByAddress(OAuthRequest request)
        {
            try
            {
                var user = new User()
                {
                    UserId = request.Address,
                    Email = request.Email,
                    Lastname = request.Name,
                    Role = request.Address.Equals(_appSettings.AdminAddressId) ? Role.SUPERADMIN : Role.USER,
                };

                // The image URL is passed to FileManager with the web root and a random GUID
                // filename that always ends in .png; only that filename is stored on the user.
                if (request.ProfileImage != null)
                {
                    var filename = Guid.NewGuid().ToString() + ".png";
                    await FileManager.ConvertUrlFileToByteAsync(request.ProfileImage, _env.WebRootPath, filename);
                    user.Avatar = filename;
                }

                // Complete runs before whitelisting, so the user is already saved when the
                // contract call happens. Whitelist reports failure as false, and its result is
                // ignored here.
                await _uow.UserRepository.InsertAsync(user);
                _uow.Complete();

                // whitelist new user to smart contract
                await Whitelist(new WhitelistRequest() { User_id = request.Address });
                return user;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Logs in to the smart-contract service, then whitelists the given user id with that
        /// token; any exception from either call is caught and returned as false.
        /// </summary>
        public async Task<bool> Whitelist(WhitelistRequest request)
        {
            try
            {
                var token = await _artheraSMPService.Login();
                await _artheraSMPService.WhitelistAccount(token, request.User_id);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Writes a signed HMAC-SHA256 JWT into the DTO. Its claims are the address, the email and
        /// the role as the text of its numeric enum value. The expiry defaults to three days from
        /// now; CreateUserByMail passes ten minutes for its mailed token.
        /// </summary>
        private void GenerateJWTToken(ref UserConnected user, DateTime? expiration = null)
        {
            try
            {
                var tokenHandler = new JwtSecurityTokenHandler();
                var key = Encoding.ASCII.GetBytes(_appSettings.Secret32Key);
                var tokenDescriptor = new SecurityTokenDescriptor
                {
                    Subject = new ClaimsIdentity(new List<Claim>()
                    {
                        new("address", user.UserId),
                        new(ClaimTypes.Email, user.Email),
                        new(ClaimTypes.Role, ((int)Enum.Parse(typeof(Role), user.Role)).ToString()),
                    }),
                    Expires = expiration ?? DateTime.UtcNow.AddDays(3),
                    SigningCredentials = new SigningCredentials(new SymmetricSecurityKey(key), SecurityAlgorithms.HmacSha256Signature)
                };

                var token = tokenHandler.CreateToken(tokenDescriptor);
                var tokenString = tokenHandler.WriteToken(token);

                user.AccessToken = tokenString;
                // ValidTo is read back from the created token, so the DTO reports the expiry the
                // token actually carries.
                user.TokenExpiration = token.ValidTo;
            }
            catch(Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Validates a token with the same key GenerateJWTToken uses. Only the signing key and
        /// lifetime are checked; issuer and audience are ignored, and zero clock skew gives no
        /// grace period after expiry.
        /// </summary>
        private ClaimsPrincipal GetPrincipalFromToken(string token)
        {
            try
            {
                var tokenHandler = new JwtSecurityTokenHandler();

                var key = Encoding.ASCII.GetBytes(_appSettings.Secret32Key);
                var tokenValidationParameters = new TokenValidationParameters
                {
                    ValidateIssuerSigningKey = true,
                    IssuerSigningKey = new SymmetricSecurityKey(key),
                    ValidateIssuer = false,
                    ValidateAudience = false,
                    ClockSkew = TimeSpan.Zero
                };

                var principal = tokenHandler.ValidateToken(token, tokenValidationParameters, out var validatedToken);

                if(validatedToken.ValidTo < DateTime.UtcNow)
                {
                    throw new Exception("EXPIRED_LINK");
                }

                return principal;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Filtering and pagination are left to the repository; the assembler only converts the
        /// returned page to DTOs.
        /// </summary>
        public async Task<PaginationResult<UserDto>> GetAll(ListUserRequest request)
        {
            var users = await _uow.UserRepository.GetAllAsync(request);
            return UserAssembler.ToUserDto(users);
        }

        /// <summary>
        /// Soft delete: the row stays and only DeletedAt is stamped. A record with DeletedAt set is
        /// the case GetOrCreateUserByAddress revives.
        /// </summary>
        public async Task<bool> DeleteUser(string userId)
        {
            try
            {
                var user = await _uow.UserRepository.FindByConditionAsync(u => u.UserId.Equals(userId));

                if (user == null)
                {
                    throw new Exception("USER_NOT_FOUND");
                }

                user.DeletedAt = DateTime.UtcNow;

                var res = _uow.UserRepository.Update(user);

                _uow.Complete();

                return res;
            }
            catch(Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Overwrites every profile field from the request, nulls included, so callers must send
        /// the full profile rather than a partial patch.
        /// </summary>
        public async Task<bool> UpdateUser(UserIdentity user, string address, UpdateUserRequest request)
        {
            try
            {
                var entity = await _uow.UserRepository.GetUserByAddress(address);

                if (entity == null)
                {
                    throw new Exception("USER_NOT_FOUND");
                }

                entity.Firstname = request.Firstname;
                entity.Lastname = request.Lastname;
                entity.Title = request.Title;
                entity.Biography = request.Biography;
                entity.Bibliography = request.Bibliography;
                entity.TrainingSchool = request.TrainingSchool;
                entity.Organisation = request.Organisation;
                entity.PhoneNumber = request.PhoneNumber;
                entity.Email = request.Email;
                entity.City = request.City;
                entity.Country = request.Country;
                entity.Department = request.Department;
                entity.UpdatedAt = DateTime.UtcNow;

                // Bibliography sources are replaced as a whole: existing documents are removed and
                // the request's list is inserted, so a null or empty list leaves none.
                _uow.DocumentRepository.DeleteRange(entity.BibliographySources);

                if (request.BibliographySources != null && request.BibliographySources.Any())
                {
                    await _uow.DocumentRepository.InsertRangeAsync(request.BibliographySources.Select(b => new Document()
                    {
                        UserId = entity.UserId,
                        Name = b.Name,
                        SourceUrl = b.SourceUrl,
                        Type = DocumentType.BIBLIOGRAPH
                    }).ToList());
                }

                // Only a SUPERADMIN caller can change roles, and request.Role must then name a
                // Role member or Enum.Parse throws. For every other caller, the requested role is
                // ignored.
                if (user.Role.Equals(Role.SUPERADMIN))
                {
                    entity.Role = (Role)Enum.Parse(typeof(Role), request.Role);
                }

                // A null password keeps the stored hash; any other value is hashed and replaces
                // it.
                if (request.Password != null)
                {
                    entity.Password = Utils.HashPassword(request.Password);
                }

                // update avatar user
                if (request.AvatarBase64 != null)
                {
                    // The base64 input is parsed into data and an extension. The new file is
                    // uploaded under a GUID name before the entity points to it, and the old file
                    // is deleted only after that.
                    var fileBase64 = FileManager.Serialize(request.AvatarBase64);
                    if (fileBase64 != null && fileBase64.Base64 != null)
                    {
                        var oldAvatar = entity.Avatar;
                        var filename = Guid.NewGuid().ToString() + "." + fileBase64.Extension;

                        await FileManager.Upload(fileBase64.Base64, _env.WebRootPath, filename);

                        entity.Avatar = filename;

                        FileManager.Delete(_env.WebRootPath + "/" + oldAvatar);
                    }
                }

                var res = _uow.UserRepository.Update(entity);

                _uow.Complete();

                return res;
            }
            catch(Exception ex)
            {
                // A unique-index clash on email surfaces as an inner exception naming
                // IX_Users_Email and is turned into EMAIL_ALREADY_USED; every other error
                // propagates unchanged.
                if(ex.InnerException != null && ex.InnerException.Message.Contains("IX_Users_Email"))
                {
                    throw new Exception("EMAIL_ALREADY_USED");
                }
                throw;
            }
        }

        /// <summary>
        /// Checks the mail and password locally, then does an OTP round trip with the auth host.
        /// That round trip yields the hashed user id and public key added to the returned DTO.
        /// </summary>
        public async Task<UserConnected> LoginByMailAndPassword(LoginRequest request)
        {
            try
            {
                var user = await _uow.UserRepository.FindByConditionAsync(u => u.Email == request.Email);

                // An unknown mail and a wrong password give the same WRONG_CREDENTIAL error.
                if(user == null || !Utils.VerifyPassword(request.Password, user.Password))
                {
                    throw new Exception("WRONG_CREDENTIAL");
                }

                //at this point we have to login with node service (smart contract)

                var timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

                // The current Unix time in milliseconds serves as the seed for both OTP calls.
                // allowExistingEmail is true because this mail is already known to belong to a
                // registered user.
                var otp = await GetOtpAsync(new MpcOtpRequest { Seed = timestamp, User_id = request.Email}, true);

                if (otp == null)
                {
                    throw new Exception("GET_OTP_FAILED");
                }

                // A null result means the host answered with a non-success status; network or JSON
                // failures throw instead.
                var veriff = await CheckOtp(new MpcOtpChecking
                {
                    Seed = timestamp,
                    Otp = otp,
                    User_id = request.Email
                });

                if (veriff == null)
                {
                    throw new Exception("VERIF_OTP_FAILED");
                }

                var userConnected = UserAssembler.ToUserConnectedDto(user);
                userConnected.HashedUserId = veriff.HashedUserId;
                userConnected.PublicKey = veriff.PublicKey;
                GenerateJWTToken(ref userConnected);

                return userConnected;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Starts mail signup. A mail whose account already has a password is rejected; otherwise a
        /// passwordless record is reused, or a new USER with a GUID id is created. Then sign-up
        /// mail content built from the DTO and its ten-minute JWT is scheduled.
        /// </summary>
        public async Task<UserConnected> CreateUserByMail(string mail)
        {
            try
            {
                var existingUser = await _uow.UserRepository.FindByConditionAsync(u => u.Email == mail);

                // An existing passwordless record, such as one created through OAuth or by an
                // earlier unfinished signup, may sign up again and receives a fresh mail.
                if (existingUser != null  && !string.IsNullOrEmpty(existingUser.Password))
                {
                    throw new Exception("ACCOUNT_ALREADY_EXIST");
                }

                User user = null;
                if (existingUser != null)
                {
                    user = existingUser;
                }
                else
                {
                    user = new User()
                    {
                        UserId = Guid.NewGuid().ToString(),
                        Email = mail,
                        Role = Role.USER,
                        CreatedAt = DateTime.UtcNow
                    };
                    user = await _uow.UserRepository.InsertAsync(user);
                    _uow.Complete();
                }

                // send validation mail
                if (user != null)
                {
                    var userConnectedDto = UserAssembler.ToUserConnectedDto(user);
                    // The ten-minute expiry limits how long the mailed token works with
                    // SetPassword, which checks it through GetPrincipalFromToken.
                    GenerateJWTToken(ref userConnectedDto, DateTime.UtcNow.AddMinutes(10));

                    var contentToSend = _mailingService.CreateMailContent(userConnectedDto, NotificationType.USER_SIGN_UP, true);
                    await _mailingService.InsertNewMail(new ScheduledMailCreateRequest()
                    {
                        Subject = contentToSend.Subject,
                        Content = contentToSend.Content,
                        NameSender = _appSettings.MailSettings.DisplayName,
                        EmailSender = _appSettings.MailSettings.EmailNoReply,
                        EmailReceivers = userConnectedDto.Email
                    });

                    return userConnectedDto;
                }

                throw new Exception("SOMETHING_GOT_WRONG");
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Completes a mail signup. The token is validated, its email claim finds the user, and the
        /// password is hashed and saved before a normal three-day token is returned.
        /// </summary>
        public async Task<UserConnected> SetPassword(SetPasswordRequest request)
        {
            try
            {
                if (request.Token == null)
                {
                    throw new Exception("INVALID_TOKEN");
                }

                var principal = GetPrincipalFromToken(request.Token);
                var mail = principal.FindFirst(ClaimTypes.Email)?.Value;

                var user = await _uow.UserRepository.FindByConditionAsync(u => u.Email == mail);

                if (user == null)
                {
                    throw new Exception("USER_NOT_FOUND");
                }

                user.Password = Utils.HashPassword(request.Password);
                user.UpdatedAt = DateTime.UtcNow;
                var res = _uow.UserRepository.Update(user);

                _uow.Complete();

                var userConnected = UserAssembler.ToUserConnectedDto(user);
                GenerateJWTToken(ref userConnected);

                return userConnected;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Requests an OTP for a mail that is not yet registered and schedules it to that mail.
        /// GetOtpAsync raises EMAIL_ALREADY_USED for a known mail, and a failed host call makes
        /// this return false.
        /// </summary>
        public async Task<bool> GetOtpByMailAsync(MpcOtpRequest request)
        {
            try
            {
                var otp = await GetOtpAsync(request);
                if (otp == null)
                {
                    return false;
                }

                var contentToSend = _mailingService.CreateOtpContent(otp);

                await _mailingService.InsertNewMail(new ScheduledMailCreateRequest()
                {
                    Subject = contentToSend.Subject,
                    Content = contentToSend.Content,
                    EmailSender = _appSettings.MailSettings.EmailNoReply,
                    EmailReceivers = request.User_id
                });

                return otp != null;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// request.Role must name a Role member or Enum.Parse throws; the parsed role is compared
        /// inside the count predicate.
        /// </summary>
        public async Task<int> CountUsers(CountRequest request)
        {
            return await _uow.UserRepository.CountAsync(u => u.Role.Equals((Role)Enum.Parse(typeof(Role), request.Role)));
        }

        /// <summary>
        /// Posts the seed, OTP and user id as JSON to the auth host's login_otp endpoint. A
        /// non-success response is written to the console and returns null; a success body is
        /// deserialised into the response type.
        /// </summary>
        public async Task<MpcOtpCheckingResponse> CheckOtp(MpcOtpChecking request)
        {
            // A new HttpClient is created for each call and disposed when the method returns.
            using var httpClient = new HttpClient();

            try
            {
                var jsonInput = JsonConvert.SerializeObject(request);

                var content = new StringContent(jsonInput, Encoding.UTF8, "application/json");

                var response = await httpClient.PostAsync(_appSettings.MpcAuthHost + "/v1/login_otp", content);

                if (!response.IsSuccessStatusCode)
                {
                    Console.WriteLine(response);
                    return null;
                }

                var responseString = await response.Content.ReadAsStringAsync();

                var objRes = JsonConvert.DeserializeObject<MpcOtpCheckingResponse>(responseString);

                return objRes;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Anonymises the caller's own record: email, names and password are set to null and
        /// DeletedAt is stamped, so lookups by that mail no longer match this row.
        /// </summary>
        public async Task<bool> DeleteMyAccount(UserIdentity user)
        {
            var u = await _uow.UserRepository.GetUserByAddress(user.UserId);
            u.Email = null;
            u.Firstname = null;
            u.Lastname = null;
            u.Password = null;
            u.DeletedAt = DateTime.UtcNow;
            var res = _uow.UserRepository.Update(u);
            _uow.Complete();
            return res;
        }

        /// <summary>
        /// Stores the caller-supplied step as is, with no range check; OAuth revival resets it to
        /// 0.
        /// </summary>
        public async Task<bool> UpdateUserStep(string id, int step)
        {
            try
            {
                var user = await _uow.UserRepository.GetUserByAddress(id);

                if (user == null)
                    throw new Exception("USER_NOT_FOUND");

                user.Step = step;
                user.UpdatedAt = DateTime.UtcNow;
                var res = _uow.UserRepository.Update(user);
                _uow.Complete();

                return res;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Flips VoteEnabled, so two calls in a row restore the original value.
        /// </summary>
        public async Task<bool> ToggleVoting(string id)
        {
            var user = await _uow.UserRepository.GetUserByAddress(id);

            if (user == null)
                throw new Exception("USER_NOT_FOUND");

            user.VoteEnabled = !user.VoteEnabled;
            user.UpdatedAt = DateTime.UtcNow;
            var res = _uow.UserRepository.Update(user);
            _uow.Complete();

            return res;
        }

        /// <summary>
        /// Fetches an OTP from the auth host's get_otp endpoint. Unless allowExistingEmail is set,
        /// a mail already in use raises UnauthorizedAccessException before any request is sent. A
        /// non-success status or a body without an Otp returns null.
        /// </summary>
        private async Task<string> GetOtpAsync(MpcOtpRequest request, bool allowExistingEmail = false)
        {
            using var httpClient = new HttpClient();

            try
            {
                if (!allowExistingEmail)
                {
                    var user = await _uow.UserRepository.FindByConditionAsync(u => u.Email.Equals(request.User_id));

                    if (user != null)
                    {
                        throw new UnauthorizedAccessException("EMAIL_ALREADY_USED");
                    }
                }

                var jsonInput = JsonConvert.SerializeObject(request);

                var content = new StringContent(jsonInput, Encoding.UTF8, "application/json");

                var response = await httpClient.PostAsync(_appSettings.MpcAuthHost + "/v1/get_otp", content);

                if (!response.IsSuccessStatusCode)
                {
                    Console.WriteLine(response);
                    return null;
                }

                var responseString = await response.Content.ReadAsStringAsync();

                var objRes = JsonConvert.DeserializeObject<MpcOtpResponse>(responseString);

                return objRes?.Otp;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Creates a random reset token of length 32, valid for ResetPasswordDurationToken minutes,
        /// and schedules mail content built from it. An unknown mail raises USER_NOT_FOUND.
        /// </summary>
        public async Task<bool> RequestForResetPassword(string mail)
        {
            try
            {
                var user = await _uow.UserRepository.FindByConditionAsync(u => u.Email == mail);

                if (user == null)
                {
                    throw new Exception("USER_NOT_FOUND");
                }

                var triggeringRequest = new PasswordResetToken
                {
                    UserId = user.UserId,
                    Token = Utils.GenerateRandomToken(32),
                    ExpirationDateTime = DateTime.UtcNow.AddMinutes(_appSettings.ResetPasswordDurationToken)
                };

                triggeringRequest = await _uow.PasswordResetTokenRepository.InsertAsync(triggeringRequest);

                _uow.Complete();

                // The Id is checked after Complete; when it is not positive, no mail is scheduled
                // and false is returned.
                if (triggeringRequest.Id > 0)
                {
                    var contentToSend = _mailingService.CreateMailContent(triggeringRequest, NotificationType.USER_RESET_PASSWORD, true);
                    await _mailingService.InsertNewMail(new ScheduledMailCreateRequest()
                    {
                        Subject = contentToSend.Subject,
                        Content = contentToSend.Content,
                        NameSender = _appSettings.MailSettings.DisplayName,
                        EmailSender = _appSettings.MailSettings.EmailNoReply,
                        EmailReceivers = mail
                    });

                    return true;
                }

                return false;

            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Redeems a reset token, which must exist, be unexpired and be unused. The user it names
        /// gets a new hashed password, and the token is marked used in the same Complete, so each
        /// token works once.
        /// </summary>
        public async Task<bool> ResetPassword(SetPasswordRequest request)
        {
            try
            {
                if (request.Token == null)
                {
                    throw new Exception("INVALID_TOKEN");
                }

                var token = await _uow.PasswordResetTokenRepository.FindByConditionAsync(u => u.Token == request.Token);

                if (token == null || token.ExpirationDateTime < DateTime.UtcNow || token.IsUsed)
                {
                    throw new Exception("INVALID_TOKEN");
                }

                var user = await _uow.UserRepository.FindByConditionAsync(u => u.UserId == token.UserId);

                if (user == null)
                {
                    throw new Exception("USER_NOT_FOUND");
                }

                user.Password = Utils.HashPassword(request.Password);

                user.UpdatedAt = DateTime.UtcNow;
                var res = _uow.UserRepository.Update(user);
                // The token is consumed only when the user update reports success; otherwise it
                // stays valid until it expires.
                if(res)
                {
                    token.IsUsed = true;
                    _uow.PasswordResetTokenRepository.Update(token);
                }
                _uow.Complete();

                return res;
            }
            catch
            {
                throw;
            }
        }
    }
}
