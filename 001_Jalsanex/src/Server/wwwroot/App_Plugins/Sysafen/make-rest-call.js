// Property editor UI of the MakeRestCallPropertyEditor: a button that calls the configured restUrl
// and, while that call runs, polls statusRestUrl and shows its details.
export default class SysafenMakeRestCall extends HTMLElement {
    #config = {};

    set config(config) {
        for (const alias of ['restUrl', 'statusRestUrl', 'abortRestUrl', 'buttonText']) {
            this.#config[alias] = config?.getValueByAlias(alias) ?? '';
        }
        this.#render();
    }

    value = '';

    connectedCallback() {
        this.#render();
    }

    #render() {
        this.innerHTML = '';
        const button = document.createElement('uui-button');
        button.setAttribute('look', 'primary');
        button.label = this.#config.buttonText || 'Run';
        button.textContent = button.label;
        const status = document.createElement('span');
        status.style.marginLeft = '1em';
        button.addEventListener('click', () => this.#run(button, status));
        this.append(button, status);
    }

    async #run(button, status) {
        button.disabled = true;
        status.textContent = '';
        let running = true;
        const poll = async () => {
            while (running && this.#config.statusRestUrl) {
                await new Promise((resolve) => setTimeout(resolve, 1000));
                if (!running) break;
                try {
                    const response = await fetch(this.#config.statusRestUrl, { credentials: 'same-origin' });
                    const data = await response.json();
                    if (running) status.textContent = data.details ?? data.Details ?? '';
                } catch {
                    // A failed poll is retried on the next tick.
                }
            }
        };
        poll();
        try {
            const response = await fetch(this.#config.restUrl, { credentials: 'same-origin' });
            const data = await response.json();
            status.textContent = data.details ?? data.Details ?? response.statusText;
        } catch (error) {
            status.textContent = String(error);
        } finally {
            running = false;
            button.disabled = false;
        }
    }
}

customElements.define('sysafen-make-rest-call', SysafenMakeRestCall);
