/*
 * Acts on the land block last chosen in the land list through three buttons: open build mode, open
 * the TorneZa editor, or teleport to the block. Selections arrive through ILandSelectHandler,
 * which list items call by bubbling an event up the hierarchy. Each action first checks that a
 * block is selected and shows a message box if none is. On success it calls the menu popup manager
 * with the Build menu before handing the block on.
 */
using Ui.LandView;
using Core;
using City.Block;
using Main;
using TorneZa;
using City;
using Ui.PauseMenu;
using UnityEngine;
using UnityEngine.UI;
using City.Zone;
using Api;
using Belvevik.DTO;

namespace Ui.LandView
{
    public class LandList : MonoBehaviour, ILandSelectHandler
    {
        [SerializeField] private Blocks blocks;

        [SerializeField] private Button teleport;
        [SerializeField] private Button builder;
        [SerializeField] private Button torneZa;

        [SerializeField] private GameSceneManager gameSceneManager;
        [SerializeField] private TorneZaData torneZaData;
        [SerializeField] private MenuPopupManager menuPopupManager;
        [SerializeField] private TeleportManager teleportManager;
        [SerializeField] private SettingApi setting;

        private BlockDto selectedBlockDto;
        
        private void Start()
        {
            builder.onClick.AddListener(OpenBuilder);
            torneZa.onClick.AddListener(OpenTorneZa);
            teleport.onClick.AddListener(Teleport);
        }
        
        public void OnLandSelect(BlockDto blockDto)
        {
            // The selection is kept until the next one arrives; nothing here clears it, so it
            // stays after an action runs.
            selectedBlockDto = blockDto;
        }
        
        public void OpenBuilder()
        {
            if (selectedBlockDto == null)
            {
                MessageBox.Instance.Show("Select a land to build or press escape to leave.");
                return;
            }

            menuPopupManager.OpenClose(transform, GameMenu.Build);
            // This call is null-conditional, so without a SceneManagement instance the menu still
            // toggles but no mode switch happens.
            SceneManagement.Instance?.SwitchToBuildMode(selectedBlockDto);
        }

        public void OpenTorneZa()
        {
            string link = setting.GetSetting("TorneZa", "ShopLink", "https://store.example/shop");
            
            if (selectedBlockDto == null)
            {
                MessageBox.Instance.Show("Select a land to build or press escape to leave.");
                return;
            }

            // TorneZa ownership is looked up by the block's title, not by its id.
            if (!blocks.HasTorneZa(selectedBlockDto.Title))
            {
                // The message embeds a TextMeshPro link tag that carries the shop link read from
                // settings above.
                MessageBox.Instance.Show($"You did not purchase torneza for this block. <link=\"{link}\"><u><color=#0000FF>Buy Now!</color></u></link>", 5);
                return;
            }
            
            menuPopupManager.OpenClose(transform, GameMenu.Build);
            // The block is handed to the TorneZa data before the scene is opened, so the editor
            // finds it there.
            torneZaData.EditBlock(selectedBlockDto);
            gameSceneManager.OpenTorneZa();
        }
        
        public void Teleport()
        {
            if (selectedBlockDto == null)
            {
                MessageBox.Instance.Show("You must select a land to teleport.");
                return;
            }
            
            menuPopupManager.OpenClose(transform, GameMenu.Build);
            teleportManager.ToBlock(selectedBlockDto);
        }
    }
}
