/*
 * Holds app-wide state in one lazily created Root object reached through Instance: the signed-in
 * user, the family members derived from that user's patients, the cart and its count, and cached
 * tests, locations and promos. Setting Currentuser rebuilds FamilyMembers and broadcasts
 * "userupdated". Any change to CartCount raises a property change and broadcasts "CartCount"
 * through MessagingCenter. It also supplies fixed gender and blood group lookup lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using IPatient.Models;
using IPatient.Models.AppInfo;
using IPatient.Models.Enums;
using IPatient.Models.LookUps;
using IPatient.Models.Location;
using IPatient.Models.Patient;
using IPatient.Models.Tests;
using MvvmHelpers;
using IPatient.Models.Promos;
using Xamarin.Forms;

namespace IPatient.ViewModels.Base
{
    public class Root : ObservableObject
    {
        /// <summary>
        /// Backing field for Instance; stays null until the first read of Instance creates the
        /// single Root.
        /// </summary>
        static Root instance = null;

        public DataState TetsDataState { get; set; }

        public DataState LocationDataState { get; set; }

        public DataState SliderDataState { get; set; }

        private string cartCount;
        public string CartCount
        {
            get { return cartCount; }
            set
            {
                cartCount = value;
                OnPropertyChanged(nameof(CartCount));
                // Sent on every assignment, even when the text is unchanged, so subscribers hear
                // each cart recount.
                MessagingCenter.Send(this, "CartCount");
            }
        }
        public AppInformationDetail AppInfoDetail { get; set; }

        /// <summary>
        /// Backing list for Cart, starting empty so Cart returns a list until a null is assigned.
        /// </summary>
        ObservableCollection<Cart> cart = new ObservableCollection<Cart>();

        private List<Family> familyMembers;
        public List<Family> FamilyMembers
        {
            get { return familyMembers; }
            set
            {
                familyMembers = value;
                OnPropertyChanged("FamilyMembers");
            }
        }

        public List<Test> Tests { get; set; }

        public List<Location> Locations { get; set; }

        public bool IsLogin
        {
            get
            {
                // Uses the singleton rather than this; true only when a user is set and that user
                // has at least one patient.
                return Root.Instance.Currentuser != null
                    && Root.Instance.Currentuser.Patients.Any();
            }
        }
        public static Root Instance
        {
            get
            {
                // Created on first access; later reads return the same object.
                if (instance == null)
                {
                    instance = new Root();
                }

                return instance;
            }
        }
        public ObservableCollection<Models.Cart> Cart
        {
            get
            {
                // Every read recounts, so simply reading Cart raises change notifications and
                // sends the "CartCount" message; with an empty cart this yields "0", unlike the
                // setter.
                CartCount = string.Format("{0}", cart.Count);
                OnPropertyChanged(nameof(CartCount));
                return cart;
            }
            set
            {
                cart = value;
                // A null or empty cart clears the count to an empty string; a cart of three items
                // gives "3". Reading Cart on the next line runs the getter, which sets CartCount
                // again.
                if (cart != null && cart.Any())
                {
                    CartCount = string.Format("{0}", Cart.Count);
                }
                else
                {
                    CartCount = string.Empty;
                }

                OnPropertyChanged(nameof(Cart));
                OnPropertyChanged(nameof(CartCount));
            }
        }


        private Login currentuser;
        public Login Currentuser
        {
            get
            {
                return currentuser;
            }
            set
            {
                currentuser = value;
                OnPropertyChanged(nameof(Currentuser));
                // FamilyMembers is rebuilt only when the user has patients; a null user or one
                // without patients leaves the previous list in place.
                if (Currentuser != null && Currentuser.Patients.Any())
                {
                    FamilyMembers = new List<Family>();
                    // Patients flagged IsToMerge are left out; each kept patient also gets
                    // FullName filled in as first and last name joined by a space.
                    foreach (PatientInfo patient in Currentuser.Patients.Where(t => !t.IsToMerge))
                    {
                        patient.FullName = patient.FirstName + " " + patient.LastName;
                        FamilyMembers.Add(new Family()
                        {
                            Name = patient.FirstName + " " + patient.LastName,
                            FamilyID = patient.FamilyID,
                            PatientID = patient.ID,
                            Relationship = patient.FamilyRelation,
                            Mobile = patient.Mobile
                        });
                    }
                }

                // Broadcast on every assignment, including null, after FamilyMembers has been
                // rebuilt.
                MessagingCenter.Send(this, "userupdated");
            }
        }

        public List<Promo> Promos { get; set; }

        string userSampleCollectionAddress;
        public string UserSampleCollectionAddress
        {
            get { return userSampleCollectionAddress; }
            set
            {
                userSampleCollectionAddress = value;
                OnPropertyChanged(nameof(UserSampleCollectionAddress));
            }
        }

        #region lookup methods
        /// <summary>
        /// Each call builds a new list, so callers can change it without affecting other callers;
        /// IDs run 1 to 3.
        /// </summary>
        public List<LookUp> GetGenders()
        {
            List<LookUp> genders = new List<LookUp>()
            {
                new LookUp()
                {
                    ID=1,
                    Name= "Male"
                },
                new LookUp()
                {
                    ID=2,
                    Name="Female"
                },
                new LookUp()
                {
                    ID=3,
                    Name="Not Specified"
                },
            };
            return genders;
        }
        public List<LookUp> GetBloodGroup()
        {
            // New list per call with IDs 1 to 9, where ID 1 is "Unknown".
            List<LookUp> bloodGroups = new List<LookUp>()
            {

                new LookUp()
                {
                    ID=1,
                    Name= "Unknown"
                },
                new LookUp()
                {
                    ID=2,
                    Name= "A +ve"
                },
                new LookUp()
                {
                    ID=3,
                    Name= "B +ve"
                },
                  new LookUp()
                {
                    ID=4,
                    Name= "O +ve"
                },
                    new LookUp()
                {
                    ID=5,
                    Name= "A -ve"
                },
                      new LookUp()
                {
                    ID=6,
                    Name= "B -ve"
                },
                        new LookUp()
                {
                    ID=7,
                    Name= "O -ve"
                },
                          new LookUp()
                {
                    ID=8,
                    Name= "AB +ve"
                },

                           new LookUp()
                {
                    ID=9,
                    Name= "AB -ve"
                },
            };
            return bloodGroups;
        }
        #endregion
    }
}
